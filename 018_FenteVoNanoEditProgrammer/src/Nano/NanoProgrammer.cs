using System;
using System.ComponentModel;
using FenteVo.NanoEdit.Programmer.LMDFU;

namespace FenteVo.NanoEdit.Programmer.Nano
{
	/// <summary>
	/// Encapsulation of Nano programmer library.
	/// </summary>	
	public class NanoProgrammer : System.ComponentModel.Component, INanoProgrammer, INanoProperties
	{
    /// <summary>
    /// ScanNanoDevices thread reference.
    /// </summary>
	  ScanNanoDevicesBackgroundWorker FNanoScanThread;

    /// <summary>
    /// NanoScanThreadCompleted eventhadler reference.
    /// </summary>
    System.ComponentModel.RunWorkerCompletedEventHandler FNanoScanThreadCompletedHandle;
    
    /// <summary>
    /// Nano programming download completed handler reference.
    /// </summary>
    LMDFUDeviceDownloadCompletedDelegate FProgDevice_DownloadCompletedHandler;
    
    /// <summary>
    /// Nano programming progress indicator reference.
    /// </summary>
		LMDFUDeviceDownloadProgressChangedDelegate FProgDevice_DownloadProgressChangedHandler;

    /// <summary>
    /// Nano programming device reference.
    /// </summary>
		LMDFUDevice FProgDevice;

    /// <summary>
    /// Programming flag.
    /// </summary>
		bool FProgramming;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    
    #region constructors
    /// <summary>
    /// Default constructor.
    /// </summary>
		public NanoProgrammer()
		{
			InitializeComponent();
      
      // Default initialization.
			InitializeNanoProgrammer();
		}

      /// <summary>
      /// NanoProgrammer constructor.
      /// </summary>
      public NanoProgrammer(System.ComponentModel.IContainer container)
      {
        // Adding this component to the container means it is disposed along with the container.
        container.Add(this);

        InitializeComponent();

        InitializeNanoProgrammer();
      }

      /// <summary>
      /// Initializes the NanoProgrammer component.
      /// </summary>
      private void InitializeNanoProgrammer()
      {
        FNanoScanThread = null;

        FProgramming = false;
        FProgDevice  = null;
        
        // The delegate instances are kept so that the same objects are used for both += and -=.
        FNanoScanThreadCompletedHandle   = new System.ComponentModel.RunWorkerCompletedEventHandler(NanoScanCompleted);
        FProgDevice_DownloadCompletedHandler = new LMDFUDeviceDownloadCompletedDelegate(FProgDevice_DownloadCompleted);
        FProgDevice_DownloadProgressChangedHandler = new LMDFUDeviceDownloadProgressChangedDelegate(FProgDevice_DownloadProgressChanged);
      }
    #endregion constructors

    #region NanoScanThread

    /// <summary>
    /// Creates and initializes new instance of scan device thread.
    /// </summary>
    ScanNanoDevicesBackgroundWorker CreateNewNanoScanThread()
    {
      ScanNanoDevicesBackgroundWorker lThread = new ScanNanoDevicesBackgroundWorker();
      lThread.RunWorkerCompleted += FNanoScanThreadCompletedHandle;
      return lThread;
    }

    /// <summary>
    /// Gets invoked when background nano device scanning thread job is completed.
    /// Thread completion handler.
    /// </summary>
    /// <param name="sender">Sender object.</param>
    /// <param name="e">Completion status.</param>
    private void NanoScanCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
    {
      // Detached so that a finished worker keeps no reference to this component's handler.
      FNanoScanThread.RunWorkerCompleted -= FNanoScanThreadCompletedHandle;

      // A cancelled or failed scan ends the run here, and no download is attempted.
      if (e.Cancelled || e.Error != null)
      {
        RaiseDownloadCompleted(e);
      }
      else
      {
        StartDownload(e);
      }
    }

    #region raising of events

    /// <summary>
    /// Gets invoked when DownloadComplete event should be raised.
    /// </summary>
    /// <param name="e">Completion status.</param>
    private void RaiseDownloadCompleted(System.ComponentModel.RunWorkerCompletedEventArgs e)
    {
      // The device is closed on every completion path, including scan failure and cancellation.
      if (FProgDevice != null)
      {
        FProgDevice.Close(false);
      }
      
      if (DownloadComplete != null)
      {
        DownloadComplete(this, e);
      }
    }

    /// <summary>
    /// Gets invoked when DownloadProgressChanged event should be raised.
    /// </summary>
    /// <param name="e">Progress status.</param>
    private void RaiseDownloadProgressChanged(System.ComponentModel.ProgressChangedEventArgs e)
    {
      if (DownloadProgressChanged != null)
      {
        DownloadProgressChanged(this, e);
      }
    }
    #endregion raising of events

    #region Programming device event handlers

		/// <summary>
		/// LMDFUDevice DownloadCompleted event handler.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Completion status.</param>
		private void FProgDevice_DownloadCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// Handlers are detached before completion is raised, so a device reused in a later run
			// does not call these handlers twice.
			FProgDevice.DownloadCompleted        -= FProgDevice_DownloadCompletedHandler;
			FProgDevice.DownloadProgressChanged -= FProgDevice_DownloadProgressChangedHandler;
			RaiseDownloadCompleted(e);

      // Setting programming to 'false' at the end since Close() is called when raising download complete event.
      // This prevents re-entrancy when Close() is called.
			FProgramming = false;
		}

		/// <summary>
		/// LMDFUDevice DownloadProgressChanged event handler.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Progress status.</param>
		private void FProgDevice_DownloadProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			RaiseDownloadProgressChanged(e);
		}
    #endregion Programming device event handlers
    #endregion NanoScanThread

    #region nano properties
		/// <summary>
		/// Vendor ID of the Nano device.
		/// </summary>
		[DefaultValue(0x1CC9)]
    [Description("Vendor ID (VID). FenteVo ID is 0x1CC9")]
		[Category("Identification")]
		public UInt16 VendorID
		{
			get
			{
				return NanoProperties.VendorID;
			}
			set
			{
				NanoProperties.VendorID = value;
			}
		}

		/// <summary>
		/// Product ID of the Nano device.
		/// </summary>
		[DefaultValue(22)]
    [Description("Product ID (PID) of the device")]
    [Category("Identification")]
		public UInt16 ProductID
		{
			get
			{
				return NanoProperties.ProductID;
			}
			set
			{
				NanoProperties.ProductID = value;
			}
		}

		/// <summary>
		/// Serial number of the Nano device.
		/// </summary>
		[DefaultValue((string)null)]
    [Description("Serial number of the device")]
    [Category("Identification")]
	  public string SerialNumber
		{
			get
			{
				return NanoProperties.SerialNumber;
			}
			set
			{
				NanoProperties.SerialNumber = value;
			}
		}

		/// <summary>
		/// Specifies whether or not Nano serial number should be ignored when connecting the device.
		/// </summary>
		[DefaultValue(false)]
    [Description("If set, the serial number is to be ignored")]
    [Category("Identification")]
	  public bool IgnoreSerialNumber
		{
			get
			{
				return NanoProperties.IgnoreSerialNumber;
			}
			set
			{
				NanoProperties.IgnoreSerialNumber = value;
			}
		}

		/// <summary>
		/// File name of the binary file to be downloaded into the Nano device.
		/// </summary>
		[DefaultValue((string)null)]
    [Description("File name of the binary file to be downloaded into the Nano device")]
    [Category("Download")]
    public string FileName
		{
			get
			{
				return NanoProperties.FileName;
			}
			set
			{
				NanoProperties.FileName = value;
			}
		}

		/// <summary>
		/// Resets the device after firmware download.
		/// </summary>
		[DefaultValue(true)]
    [Description("Resets device after download")]
    [Category("Download")]
    public bool ResetAfterDownload
		{
			get
			{
				return NanoProperties.ResetAfterDownload;
			}
			set
			{
				NanoProperties.ResetAfterDownload = value;
			}
		}

		/// <summary>
		/// Nano binary file flash address.
		/// </summary>
		[DefaultValue(0x1800L)]
    [Description("Start flash address")]
    [Category("Download")]
    public UInt32 FlashAddress
		{
			get
			{
				return NanoProperties.FlashAddress;
			}
			set
			{
				NanoProperties.FlashAddress = value;
			}
		}
    #endregion nano properties

    #region public functions
    /// <summary>
    /// Stars Nano programming.
    /// </summary>
    /// <returns>Programming status.</returns>
    public bool StartProgramming()
    {
      if (LMDFU.LMDFU.ConstructorException != null)
      {
        System.Threading.AutoResetEvent lEv = new System.Threading.AutoResetEvent(false);
        // Nothing ever sets this event, so WaitOne always runs the full 10000 ms timeout and
        // blocks the calling thread for 10 seconds before the library initialisation is retried
        // once.
        lEv.WaitOne(10000);

        LMDFU.LMDFU.Init();
      }

      // If the retry also failed, the error is reported through DownloadComplete synchronously,
      // before this method returns false, so handlers run even though no scan was started.
      if (LMDFU.LMDFU.ConstructorException != null)
      {
        RaiseDownloadCompleted(new System.ComponentModel.RunWorkerCompletedEventArgs(null, Programmer.LMDFU.LMDFU.ConstructorException, false));
        return false;
      }

		  // A second start while a download or a scan is in progress is refused with false and
		  // raises no event.
		  if (FProgramming) return false;
		  if ((FNanoScanThread != null) && (FNanoScanThread.IsBusy)) return false;

      // A new worker is created for every run, and its completion handler is detached again in
      // NanoScanCompleted.
      FNanoScanThread = CreateNewNanoScanThread();
      FNanoScanThread.RunWorkerAsync();

      return true;
    }

    /// <summary>
    /// Stops Nano programming process.
    /// </summary>
    public void StopProgramming()
    {
      if (FNanoScanThread != null)
      {
        // Only the scan worker is signalled; a download already handed to the device is not
        // affected here.
        FNanoScanThread.CancelAsync();        
      }
    }
		#endregion public functions

		#region public events
    /// <summary>
    /// Encapsulation of DownloadProgressChanged event.
    /// </summary>
	  [Description("Event raised when  some progress has been made")]
    public event NanoProgrammerDownloadProgressChangedDelegate DownloadProgressChanged;
    
    /// <summary>
    /// Encapsulation of DownloadCompleted event.
    /// </summary>
    [Description("Event raised when download has completed (either through success, failure or cancellation)")]
    public event NanoProgrammerDownloadCompleteDelegate        DownloadComplete;
    #endregion public events

    private void StartDownload(System.ComponentModel.RunWorkerCompletedEventArgs e)
    {
      // The scan result must be an LMDFUDevice or null; any other type makes this cast throw.
      FProgDevice = (LMDFUDevice)e.Result;

      // A null result means no device was found. The completion event then carries args with no
      // error and no cancellation, so subscribers must check Result to tell this apart from
      // success.
      if (FProgDevice == null)
      {
        RaiseDownloadCompleted(e);
        return;
      }

      // Handlers are attached before the download starts so that no progress or completion event
      // is missed.
      FProgDevice.DownloadCompleted += FProgDevice_DownloadCompletedHandler;
      FProgDevice.DownloadProgressChanged += FProgDevice_DownloadProgressChangedHandler;

      FProgramming = true;

      // Reset and flash address must be applied before StartDownloadBinary, because the device
      // reads them for this download.
      SetDeviceProperties(FProgDevice);
      FProgDevice.StartDownloadBinary(NanoProperties.FileName);
    }

    private void SetDeviceProperties(ILMDFUDevice aILMDFUDevice)
    {
      aILMDFUDevice.Reset = this.ResetAfterDownload;
      aILMDFUDevice.FlashAddress = this.FlashAddress;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
    }
	}
}
