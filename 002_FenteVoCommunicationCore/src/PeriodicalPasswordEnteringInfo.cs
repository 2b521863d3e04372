/*
 * Derives how often a password must be entered again from the controller's PasswordTimeValidity
 * object. When the read delegate returns bytes, their first two are read as seconds and five
 * seconds are subtracted as a margin. When it returns null, Interval stays null and IsSupported is
 * false.
 */
using System;
using FenteVo.Controller.Common;

namespace FenteVo.Communication.Core
{
    public class PeriodicalPasswordEnteringInfo
    {
        public TimeSpan? Interval { get; }

        public bool IsSupported => this.Interval != null;

        public PeriodicalPasswordEnteringInfo(Func<CommunicationObject, byte[]> readObjectIfExistsFunc)
        {
            byte[] value = readObjectIfExistsFunc(CommunicationObject.PasswordTimeValidity);
            if (value != null)
            {
                TimeSpan aliveTime = TimeSpan.FromSeconds(BitConverter.ToUInt16(value, 0));
                TimeSpan reserve = TimeSpan.FromSeconds(5);
                // A validity of 60 s gives an interval of 55 s.
                this.Interval = aliveTime - reserve;
            }
        }
    }
}
