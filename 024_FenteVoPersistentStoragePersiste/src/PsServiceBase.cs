/*
 * Hosts the persistent storage as a Windows service, either under the service control manager or
 * from a console. On start, the service does one of two things. It either hands the product data
 * directory to a background thread that deletes it and stops the service, or it initializes
 * storage, checks the password manager and runs the server, stopping at the first failure. OnStop
 * closes the server worker.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.ServiceProcess;
using System.Threading;
using FenteVo.Cooperation;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.Server.Logging;
using FenteVo.PersistentStorage.Server.ServerWcfLib;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.PsParametrization;

namespace FenteVo.PersistentStorage.PersistentStorageServiceShared
{
	/// <summary>
	/// A service base for the PS persistent storage.
	/// </summary>
	public abstract class PsServiceBase : ServiceBase
	{
		/// <summary>
		/// Switch that, when present in the start arguments, turns the start into a clear-and-stop
		/// run instead of serving.
		/// </summary>
		private const string ClearStorageCommand = "clear";
		private const int SimulatingDelay = 1100;
		private readonly IPsParametrization _psParametrization;
		private readonly ILogger _logger = PsLogger.Instance;
		private Thread _clearThread;

		/// <summary>
		/// Gets a customization mode.
		/// </summary>
		/// <value>
		/// The customization mode.
		/// </value>
		public abstract CustomizationMode CustomizationMode { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="PsServiceBase" /> class.
		/// </summary>
		protected PsServiceBase()
		{
			// CustomizationMode is read from the base constructor, so a subclass override runs
			// before the subclass constructor body and must not rely on that subclass's own
			// fields.
			_psParametrization = PsParametrizationFactory.GetInstance().Create(CustomizationMode);
			Paths.FenteVoPcSuite = _psParametrization.PcSuiteDirectoryName;
		}

		protected override void OnStart(string[] args)
		{
			var programDataDirPath = Paths.GetProductDataDir(_psParametrization.ProgramCode, false);
			var clearingCmdArgsParser = new CommandLineArgumentsParser(args, ParseTypes.Switches);
			// Returning here keeps InitPs from running, so no server is started while clearing.
			if (clearingCmdArgsParser.SwitchExists(ClearStorageCommand))
			{
				StartClearStorage(programDataDirPath);
				return;
			}

			InitPs(programDataDirPath);
		}

		protected override void OnStop()
		{
			ServerWorker.Close();
		}

		/// <summary>
		/// In a console session, a first argument of -install/-i or -uninstall/-u runs the
		/// installer on the service assembly, and the service is then still started and runs until
		/// Enter is pressed.
		/// </summary>
		protected static void Run<TService>(string[] args, Func<TService> createService)
			where TService : PsServiceBase
		{
			if (!Environment.UserInteractive)
			{
				ServiceBase.Run(createService());
				return;
			}

			if (args.Any())
			{
				switch (args[0])
				{
					case "-install":
					case "-i":
						System.Configuration.Install.ManagedInstallerClass.InstallHelper(new[] { typeof(TService).Assembly.Location });
						break;
					case "-uninstall":
					case "-u":
						System.Configuration.Install.ManagedInstallerClass.InstallHelper(new[] { "/u", typeof(TService).Assembly.Location });
						break;
				}
			}

			// The arguments are passed to OnStart unchanged, including any install switch.
			TService service = createService();
			
			service.OnStart(args);
			Console.WriteLine("Press <Enter> to stop the service.");
			Console.ReadLine();
			service.OnStop();
		}

		/// <summary>
		/// The server runs only if initialization succeeds and the password manager is prepared.
		/// </summary>
		private void InitPs(string path)
		{
			PsInitializationLogging.LogStartupInformations();

			if(!PsInitialization.Initialization(path, CustomizationMode))
			{
				_logger.LogMessage(this, LogLevel.Error, Resource.CanNotInitPs);
				Stop();
				return;
			}

			if (!PsInitialization.GlobalManager.IsPasswordManagerPrepared())
			{
				_logger.LogMessage(this, LogLevel.Error, Resource.PSIsNotPrepared);
				Stop();
				return;
			}

			if (!ServerWorker.RunServer())
			{
				_logger.LogMessage(this, LogLevel.Error, Resource.PsCanNotBeStarted);
				Stop();
			}
		}

		private void ClearStorage(object pathAsObject)
		{
			// Windows service starts app twice, we have to wait
			// first app have to be closed.
			Thread.Sleep(SimulatingDelay);

			// The path arrives as an object from Thread.Start, so a non-string value takes the
			// error branch.
			string path = pathAsObject as string;
			if (path != null)
			{
				_logger.LogMessage(this, LogLevel.Info, Resource.ClearingPs);
				try
				{
					// A missing directory is not an error: nothing is deleted and no success is
					// logged.
					if (Directory.Exists(path))
					{
						Directory.Delete(path, true);
						_logger.LogMessage(this, LogLevel.Info, Resource.SuccessfulClearingPs);
					}
				}
				catch (Exception e)
				{
					_logger.LogMessage(this, LogLevel.Error, String.Format(Resource.CanNotClearPs, e.Message));
				}
			}
			else
			{
				_logger.LogMessage(this, LogLevel.Error, Resource.WrongClearingPath);
			}

			// Reached on every path, including after a caught exception, so a clearing run always
			// ends the service.
			Stop();
		}

		private void StartClearStorage(string path)
		{
			_clearThread = new Thread(ClearStorage);
			_clearThread.Start(path);
		}
	}
}
