/*
 * Writes the user's password to the connected controller, either once or repeatedly on a timer.
 * LoadSettings reads two things from the controller: the periodical-entering settings, and whether
 * the PasswordForWriteHash object exists, which decides between a hashed write and a raw two-byte
 * write. The timer starts idle. StartPeriodicalWriting arms it with the configured interval, and
 * each tick writes the password while holding the UserAccessManager lock. A failed tick stops the
 * timer and resets access information. UpdateSettings reloads the settings and, when they changed
 * and a password is set, writes at once and then starts or stops the timer.
 */
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Cooperation;
using FenteVo.Cooperation.Logging;
using FenteVo.Controller.Common;
using FenteVo.GlobalShared;
using log4net;
using System;
using System.Threading;

namespace FenteVo.Communication.ConnectionManager.UserAccess
{
    class ControllerPasswordWriter
    {
        private readonly ILog _log;
        private readonly ControllerConnection _controllerConnection;
        private readonly UserAccessManager     _userAccessManager;

        /// <summary>
        /// Null until the constructor's LoadSettings runs; afterwards it is replaced only when a
        /// newly read interval differs from the stored one.
        /// </summary>
        private PeriodicalPasswordEnteringInfo _periodicalPasswordEntering;
        internal bool IsPeriodicalWritingSupported => _periodicalPasswordEntering.IsSupported;
        /// <summary>
        /// Mirrors whether the controller exposes PasswordForWriteHash, and selects the write path
        /// in WritePasswordOnce.
        /// </summary>
        private bool _isHashingSupported;

        private readonly Timer _timer;

        internal ControllerPasswordWriter( ControllerConnection   controllerConnection,
                                           UserAccessManager       userAccessManager,
                                           IContext                context)
        {
            _controllerConnection  = controllerConnection;
            _userAccessManager     = userAccessManager;

            _log = new LogWithConnectionId(LogManager.GetLogger(typeof(ControllerPasswordWriter)), _controllerConnection.Identifier);

            // The change flag returned here is ignored, because no password has been entered yet
            // when the object is built.
            LoadSettings(context);

            // Due time and period of -1 mean disabled for System.Threading.Timer, so ticks begin
            // only after StartPeriodicalWriting.
            _timer = ThreadingTimerUtils.CreateStatelessTimer(OnTimerTick, -1L, -1L);
            }

        private bool LoadSettings(IContext context)
            {
            //we need to record change of hashing support or periodical password entering settings
            //if yes, then we need to provide writing of the password
            bool generateAction = false;

            // Settings are read from the controller on every call, but the new instance is kept
            // only on a change. For example, an old and new interval of 10 s keep the old instance
            // and add no action.
            PeriodicalPasswordEnteringInfo newPeriodicalPasswordEnteringSettings =
                new PeriodicalPasswordEnteringInfo(co => this._controllerConnection.ReadObjectIfExists(co));

            //compare values
            if (this._periodicalPasswordEntering == null ||
                _periodicalPasswordEntering.Interval != newPeriodicalPasswordEnteringSettings.Interval)
                {
                generateAction = true;
                _periodicalPasswordEntering = newPeriodicalPasswordEnteringSettings;
                }

            // Hashing support is inferred purely from the presence of the hash object at this
            // controller address.
            bool isHashingSupported = _controllerConnection.Proxy.DoesObjectExist(CommunicationObject.PasswordForWriteHash,
                                                                                _controllerConnection.ControllerAddress,
                                                                                context);

            if (this._isHashingSupported != isHashingSupported)
                {
                generateAction = true;
                this._isHashingSupported = isHashingSupported;
                }

            //detect if we need to provide some actions because of change
            return generateAction;
            }

        /// <summary>
        /// Runs on a timer thread with no caller context, so the writes below use a fresh
        /// EmptyContext.
        /// </summary>
        private void OnTimerTick()
            {
            ThreadUtils.SetCurrentThreadName("Periodic Password Writer");

            //we must protect the block from the accessing the password by other threads (for example when LogIn is invoked etc)
            //in the worst case we can wait over-second for proper operation
            lock (_userAccessManager.Lock)
                {
                try
                    {
                    WritePasswordOnce(_userAccessManager.Password.Value, new EmptyContext());
                    }
                catch (Exception e)
                    {
                    //we do not know the real state - stop writing and reset the user
                    //this should not happen
                    StopPeriodicalWriting();
                    // The timer is stopped before the reset, so no further tick writes a password
                    // after the user is cleared.
                    _userAccessManager.ResetAccessInformation(new EmptyContext());

                    _log.Error($"Error during periodical password writing occurred.", e);
                    }
                }
            }

        /// <summary>
        /// With hashing, the value currently held in PasswordForWriteHash is read and combined with
        /// the password's decimal text, for example "1234", and the result is written back to the
        /// same object. Without hashing, BitConverter yields two bytes in machine byte order; on
        /// little-endian, 1234 (0x04D2) becomes D2 04.
        /// </summary>
        internal void WritePasswordOnce(  UInt16    password,
                                        IContext  context)
            {
            //password hashing supported
            if (_isHashingSupported)
                {
                //we must load, hash and write the password
                var generatedHash = Security.GetHashedCredentials( _controllerConnection.Proxy.ReadObject(CommunicationObject.PasswordForWriteHash,
                                                                                                          _controllerConnection.ControllerAddress,
                                                                                                          context),
                                                                   password.ToString());

                _controllerConnection.Proxy.WriteObject(CommunicationObject.PasswordForWriteHash,
                                                        generatedHash,
                                                        _controllerConnection.ControllerAddress,
                                                        context);
                }
            else
                {
                _controllerConnection.Proxy.WriteObject(CommunicationObject.PasswordForWrite,
                                                        BitConverter.GetBytes(password),
                                                        _controllerConnection.ControllerAddress,
                                                        context);
                }
            }

        internal void StartPeriodicalWriting()
            {
            // Interval must hold a value. UpdateSettings calls this only after
            // IsPeriodicalWritingSupported returns true.
            TimeSpan timeSpan = _periodicalPasswordEntering.Interval.Value;

            // The first tick comes one interval from now, so an immediate write has to be done
            // separately, as UpdateSettings does.
            _timer.Change(timeSpan, timeSpan);
            }

        internal void StopPeriodicalWriting()
            {
            // Disables further ticks; a tick that is already running still finishes its write.
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

        public void UpdateSettings(IContext context)
            {
            if (LoadSettings(context))
                {
                //something changed, check if we need to invoke actions
                if (this._userAccessManager.Password != null)
                    {
                    //we have legal, active password
                    if (IsPeriodicalWritingSupported)
                        {
                        // Writing immediately covers the gap until the first timer tick, one
                        // interval later.
                        WritePasswordOnce(this._userAccessManager.Password.Value, context);
                        StartPeriodicalWriting();
                        }
                    else
                        {
                        StopPeriodicalWriting();
                        }
                    }
                }
            }
        }
}
