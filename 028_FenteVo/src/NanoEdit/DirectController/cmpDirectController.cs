/*
 * Wraps a DirectControllerCOM object so .NET callers can drive it and receive its callbacks as
 * ordinary events. The nested sink creates the COM object, registers itself on that object's
 * IDirectControllerCOMEvents connection point, and re-raises each callback as a private event that
 * keeps the COM object as sender. The outer class subscribes to every one of those events in its
 * constructor and relays each to a public event whose sender is the wrapper itself. Commands and
 * properties flow the other way, passed straight through to the COM object held by the sink.
 * Disposing the wrapper unregisters the sink from the connection point.
 */
namespace FenteVo.NanoEdit.DirectController
{
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.ComTypes;
	using FenteVo.zalleVik;
	
	/// <summary>
	/// Owns one sink, and through it one COM object, for its whole life; every method and property
	/// reaches the COM object through directControllerCOMSink, which the constructor sets before
	/// anything else runs.
	/// </summary>
	public class cmpDirectController : IDisposable
	{
		#region Internal classes
		/// <summary>
		/// Serves both as owner of the COM object and as the callback target the COM object calls
		/// into; being private and nested, only cmpDirectController can create it or subscribe to
		/// its events.
		/// </summary>
		private class zalleVikSink : IDirectControllerCOMEvents, IDisposable
		{
			#region Private members
			private IConnectionPoint icp;
			private DirectControllerCOM dcc;
			/// <summary>
			/// -1 marks the not-advised state; Dispose calls Unadvise only once Advise has replaced
			/// it with the connection point's cookie.
			/// </summary>
			private int cookie = -1;
			#endregion
			
			#region Constructors and Destructor
			public zalleVikSink()
			{
				dcc = new DirectControllerCOM();				
                // Must run after dcc is assigned, since the property returns dcc; the as cast
                // gives null if the object does not expose IConnectionPointContainer, and the next
                // call would then throw.
                IConnectionPointContainer icpc = this.DirectControllerCOM as IConnectionPointContainer;
                // The GUID of the events interface selects which outgoing interface of the COM
                // object this sink attaches to.
                Guid ifaceID = typeof(IDirectControllerCOMEvents).GUID;
                icpc.FindConnectionPoint(ref ifaceID, out this.icp);
				// Passing this makes the COM object call the On methods below; the returned cookie
				// is the only handle for unregistering later.
				this.icp.Advise(this, out cookie);
			}
			
			/// <summary>
			/// Calls Dispose(false), which does no work, so the connection point is released only
			/// through an explicit Dispose.
			/// </summary>
			~zalleVikSink()
			{
				Dispose(false);	
			}
			#endregion
			
			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
			
			#region Protected methods
			/// <summary>
			/// Unadvise runs only on the explicit path and only after a successful Advise; cookie
			/// is not reset afterwards, so the owning wrapper's disposed flag is what keeps a
			/// second call from reaching here.
			/// </summary>
			protected virtual void Dispose(bool disposing) 
			{
				if(disposing && (cookie != -1))
				{
					icp.Unadvise(cookie);
				}
			}
			#endregion
			
			
			/// <summary>
			/// Each event mirrors one callback of IDirectControllerCOMEvents and keeps the COM
			/// object as sender; the outer constructor subscribes to all twelve.
			/// </summary>
			public event cmpDirectController.percentDelegate Percent;
			public event cmpDirectController.commObjReadResultDelegate ReadCommObjResult;
			public event cmpDirectController.commObjResultDelegate WriteCommObjResult;
			public event cmpDirectController.commObjReadResultDelegate ReadConfigResult;
			public event cmpDirectController.commObjResultDelegate WriteConfigResult;
			public event cmpDirectController.commObjResultDelegate VerifyConfigResult;
			public event cmpDirectController.commObjResultDelegate WriteFirmwareResult;
			public event cmpDirectController.bootLoaderRequestDelegate BootLoaderRequest;
			public event cmpDirectController.commObjResultDelegate OpenConnection;
			public event cmpDirectController.commObjResultDelegate CloseConnection;
			public event cmpDirectController.commObjResultDelegate ConnectionState;
			public event cmpDirectController.commObjRequestDelegate CommObjRequest;
			
			#region IDirectControllerCOMEvents Members

			/// <summary>
			/// Like every handler here, forwards its arguments unchanged; when nothing has
			/// subscribed, the callback is dropped without error.
			/// </summary>
			public virtual void OnPercent(zalleVik.DirectControllerCOM ASender, int APercent)
			{
				if(Percent != null)
				{
					Percent(ASender, APercent);
				}
			}

			public virtual void OnReadCommObjResult(zalleVik.DirectControllerCOM ASender, byte[] AData, int AResult)
			{
				if(ReadCommObjResult != null)
				{
					ReadCommObjResult(ASender, AData, AResult);
				}
			}

			public virtual void OnWriteCommObjResult(zalleVik.DirectControllerCOM ASender, int AResult)
			{
				if(WriteCommObjResult != null)
				{
					WriteCommObjResult(ASender, AResult);
				}
			}

			public virtual void OnReadConfigResult(zalleVik.DirectControllerCOM ASender, byte[] AData, int AResult)
			{
				if(ReadConfigResult != null)
				{
					ReadConfigResult(ASender, AData, AResult);
				}
			}
			
			public virtual void OnWriteConfigResult(zalleVik.DirectControllerCOM ASender, int AResult)
			{
				if(WriteConfigResult != null)
				{
					WriteConfigResult(ASender, AResult);
				}
			}
			
			public virtual void OnVerifyConfigResult(zalleVik.DirectControllerCOM ASender, int AResult)
			{
				if(VerifyConfigResult != null)
				{
					VerifyConfigResult(ASender, AResult);
				}
			}

			public virtual void OnWriteFirmwareResult(zalleVik.DirectControllerCOM ASender, int AResult)
			{
				if(WriteFirmwareResult != null)
				{
					WriteFirmwareResult(ASender, AResult);
				}
			}

			/// <summary>
			/// Starts from true, so the COM object gets a yes when no handler is attached; with the
			/// wrapper attached, the answer instead comes from its handler, which gives false when
			/// nobody subscribed to OnBootLoaderRequest.
			/// </summary>
			public virtual void OnBootLoaderRequest(zalleVik.DirectControllerCOM ASender, bool AOpen, out bool AResult)
			{
				bool lResult = true;		
				if(BootLoaderRequest != null)
				{
					BootLoaderRequest(ASender, AOpen, out lResult);
				}
				AResult = lResult;
			}
			
			public virtual void OnOpenConnection(DirectControllerCOM ASender, int AResult)
			{
				if(OpenConnection != null)
				{
					OpenConnection(ASender, AResult);
				}
			}
			
			public virtual void OnCloseConnection(DirectControllerCOM ASender, int AResult)
			{
				if(CloseConnection != null)
				{
					CloseConnection(ASender, AResult);
				}
			}
			
			public virtual void OnConnectionState(DirectControllerCOM ASender, int AResult)
			{
				if(ConnectionState != null)
				{
					ConnectionState(ASender, AResult);
				}
			}
			
			public virtual void OnCommObjRequest(DirectControllerCOM ASender)
			{
				if(CommObjRequest != null)
				{
					CommObjRequest(ASender);
				}
			}



			#endregion
			
			#region Public properties
			/// <summary>
			/// Exposes the object created in the constructor; the outer class reaches every COM
			/// method and property through this.
			/// </summary>
			public  DirectControllerCOM DirectControllerCOM
			{
				get{ return dcc;}
			}
			#endregion
			
		}
		#endregion
		
		#region Public delegates
		/// <summary>
		/// These public delegates put the wrapper in place of the COM sender, so subscribers never
		/// handle the interop type.
		/// </summary>
		public delegate void PercentDelegate(cmpDirectController Sender, int Percent);
		public delegate void CommObjReadResultDelegate(cmpDirectController Sender, byte[] Data, int Result);
		public delegate void CommObjResultDelegate(cmpDirectController Sender, int Result);
		public delegate void BootLoaderRequestDelegate(cmpDirectController Sender, bool Open, out bool Result); 
		public delegate void CommObjRequestDelegate(cmpDirectController Sender);
		#endregion
		
		#region Private delegates
		/// <summary>
		/// These private delegates keep the COM object as sender and are used only between the sink
		/// and the wrapper's private handlers.
		/// </summary>
		private delegate void percentDelegate(DirectControllerCOM ASender, int APercent);
		private delegate void commObjReadResultDelegate(DirectControllerCOM ASender, byte[] AData, int AResult);
		private delegate void commObjResultDelegate(DirectControllerCOM ASender, int AResult);
		private delegate void bootLoaderRequestDelegate(DirectControllerCOM ASender, bool AOpen, out bool AResult); 
		private delegate void commObjRequestDelegate(DirectControllerCOM ASender);
		#endregion
		
		#region Private members
		
		/// <summary>
		/// Set once by Dispose(bool), so repeated Dispose calls dispose the sink only once.
		/// </summary>
		private bool disposed = false;
		private zalleVikSink directControllerCOMSink;
		#endregion
		
		#region Public destructor
		public void Dispose()
		{
			Dispose(true); 
			GC.SuppressFinalize(this);			
		}
        #endregion

		#region Private methods
		/// <summary>
		/// The sink is disposed only on the explicit path; when called from the finalizer, the sink
		/// may already have been finalized, so only the flag is set.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if(!this.disposed)
			{
				if(disposing)
				{
					// Dispose.
                    directControllerCOMSink.Dispose();
				}
				disposed = true;			
			}
		}
		#endregion

		#region Public Events
		/// <summary>
		/// Raised by the private handlers below with this as sender, once per matching COM callback
		/// when subscribed.
		/// </summary>
		public event PercentDelegate OnPercent;
		public event CommObjReadResultDelegate OnReadCommObjResult;
		public event CommObjResultDelegate OnWriteCommObjResult;
		public event CommObjReadResultDelegate OnReadConfigResult;
		public event CommObjResultDelegate OnWriteConfigResult;
		public event CommObjResultDelegate OnVerifyConfigResult;
		public event CommObjResultDelegate OnWriteFirmwareResult;
		public event BootLoaderRequestDelegate OnBootLoaderRequest;
		public event CommObjResultDelegate OnOpenConnection;
		public event CommObjResultDelegate OnCloseConnection;
		public event CommObjResultDelegate OnConnectionState;
		public event CommObjRequestDelegate OnCommObjRequest;
		#endregion
		
		#region Constructors and destructor
		public cmpDirectController()
		{
			// Creating the sink creates the COM object and advises the connection point; a
			// callback that comes before its subscription below is added is dropped by the sink's
			// null check.
			directControllerCOMSink = new zalleVikSink();
			directControllerCOMSink.Percent += new cmpDirectController.percentDelegate(onPercent);
			directControllerCOMSink.ReadCommObjResult += new cmpDirectController.commObjReadResultDelegate(onReadCommObjResult);
			directControllerCOMSink.WriteCommObjResult +=  new cmpDirectController.commObjResultDelegate(onWriteCommObjResult);
			directControllerCOMSink.ReadConfigResult +=  new cmpDirectController.commObjReadResultDelegate(onReadConfigResult);
			directControllerCOMSink.WriteConfigResult +=  new cmpDirectController.commObjResultDelegate(onWriteConfigResult);
			directControllerCOMSink.VerifyConfigResult +=  new cmpDirectController.commObjResultDelegate(onVerifyConfigResult);
			directControllerCOMSink.WriteFirmwareResult += new cmpDirectController.commObjResultDelegate(onWriteFirmwareResult);
			directControllerCOMSink.BootLoaderRequest +=  new cmpDirectController.bootLoaderRequestDelegate(onBootLoaderRequest);
			directControllerCOMSink.OpenConnection += new cmpDirectController.commObjResultDelegate(onOpenConnection);
			directControllerCOMSink.CloseConnection += new cmpDirectController.commObjResultDelegate(onCloseConnection);
			directControllerCOMSink.ConnectionState += new cmpDirectController.commObjResultDelegate(onConnectionState);
			directControllerCOMSink.CommObjRequest += new cmpDirectController.commObjRequestDelegate(onCommObjRequest);			
		}
		
		/// <summary>
		/// Runs only if Dispose was never called; it leaves the sink alone and just sets the flag.
		/// </summary>
		~cmpDirectController()
		{
			Dispose(false);
		}
		#endregion
		
		#region Private event handlers
		/// <summary>
		/// Ignores ASender because the sink holds a single COM object; subscribers receive this
		/// wrapper instead.
		/// </summary>
		private void onPercent(zalleVik.DirectControllerCOM ASender, int APercent)
		{
			if(OnPercent != null)
			{
				OnPercent(this, APercent);
			}
		}
		
		/// <summary>
		/// AData is passed on as the same array reference, so every subscriber sees the same array
		/// the sink received.
		/// </summary>
		private void onReadCommObjResult(zalleVik.DirectControllerCOM ASender, 
		                                 byte[] AData, int AResult)
		{
			if(OnReadCommObjResult != null)
			{
				OnReadCommObjResult(this, AData, AResult);
			}
		}
		
		private void onWriteCommObjResult(zalleVik.DirectControllerCOM ASender, int AResult)
		{
			if(OnWriteCommObjResult != null)
			{
				OnWriteCommObjResult(this, AResult);
			}
		}
		
		private void onReadConfigResult(zalleVik.DirectControllerCOM ASender, byte[] AData, int AResult)
		{
			if(OnReadConfigResult != null)
			{
				OnReadConfigResult(this, AData, AResult);
			}
		}
		
		private void onWriteConfigResult(zalleVik.DirectControllerCOM ASender, int AResult)
		{
			if(OnWriteConfigResult != null)
			{
				OnWriteConfigResult(this, AResult);
			}
		}
		
		private void onVerifyConfigResult(zalleVik.DirectControllerCOM ASender, int AResult)
		{
			if(OnVerifyConfigResult != null)
			{
				OnVerifyConfigResult(this, AResult);
			}
		}
		
		private void onWriteFirmwareResult(zalleVik.DirectControllerCOM ASender, int AResult)
		{
			if(OnWriteFirmwareResult != null)
			{
				OnWriteFirmwareResult(this, AResult);
			}
		}

		/// <summary>
		/// AResult must be assigned on every path: a subscriber assigns it, and with no subscriber
		/// the answer is false, overriding the sink's default of true. With several subscribers,
		/// the last one invoked decides the value.
		/// </summary>
		private void onBootLoaderRequest(DirectControllerCOM ASender, bool AOpen, out bool AResult)
		{
			if(OnBootLoaderRequest != null)
			{
				OnBootLoaderRequest(this, AOpen, out AResult);
			}
			else
			{
				AResult = false;
			}			
		}

		private void onOpenConnection(DirectControllerCOM ASender, int AResult)
		{
			if(OnOpenConnection != null)
			{
				OnOpenConnection(this, AResult);
			}
		}
			
		private void onCloseConnection(DirectControllerCOM ASender, int AResult)
		{
			if(OnCloseConnection != null)
			{
				OnCloseConnection(this, AResult);
			}
		}
			
		private void onConnectionState(DirectControllerCOM ASender, int AResult)
		{
			if(OnConnectionState != null)
			{
				OnConnectionState(this, AResult);
			}
		}
		
		private void onCommObjRequest(DirectControllerCOM ASender)
		{
			if(OnCommObjRequest != null)
			{
				OnCommObjRequest(this);
			}
		}
		#endregion
		
		#region Public methods
		/// <summary>
		/// Close connection
		/// </summary>
		public void CloseConnection()
		{
			this.directControllerCOMSink.DirectControllerCOM.CloseConnection();
		}
		
		/// <summary>
		/// Like the other commands, forwards directly to the COM object with no check of the
		/// wrapper's disposed state.
		/// </summary>
		public void OpenConnection()
		{
			this.directControllerCOMSink.DirectControllerCOM.OpenConnection();
		}
		
		/// <summary>
		/// Returns only the flag the COM call sets; the bytes reach callers only through
		/// OnReadCommObjResult, whose delegate carries a byte array and result code. ACommObj and
		/// AMaxLen are passed through unchanged.
		/// </summary>
		public bool ReadCommObj(ushort ACommObj, int AMaxLen)
		{
			bool lResult;
			this.directControllerCOMSink.DirectControllerCOM.ReadCommObj(ACommObj, AMaxLen, out lResult);
			return lResult;
		}

		/// <summary>
		/// Wraps the COM method's out flag as the return value; configuration bytes come back
		/// through OnReadConfigResult.
		/// </summary>
		public bool ReadConfig()
		{
			bool lResult;		
			this.directControllerCOMSink.DirectControllerCOM.ReadConfig(out lResult);		
			return lResult;
		}
		
		/// <summary>
		/// ACrc is handed over as is; the wrapper computes no checksum itself.
		/// </summary>
		public bool VerifyConfig(ushort ACrc)
		{
			bool lResult;		
			this.directControllerCOMSink.DirectControllerCOM.VerifyConfig(ACrc, out lResult);		
			return lResult;
		}
		
		/// <summary>
		/// AData is passed to the COM object as given; the wrapper does not check its length or
		/// contents.
		/// </summary>
		public bool WriteCommObj(ushort ACommObj, byte[] AData)
		{
			bool lResult;
			this.directControllerCOMSink.DirectControllerCOM.WriteCommObj(ACommObj, AData, out lResult);
			return lResult;
		}
		
		/// <summary>
		/// Same as WriteCommObj but also sends APassword as a ushort.
		/// </summary>
		public bool WriteCommObjWithPassword(ushort ACommObj, byte[] AData, ushort APassword)
		{
			bool lResult;
			this.directControllerCOMSink.DirectControllerCOM.WriteCommObjWithPassword(ACommObj, AData, APassword, out lResult);
			return lResult;
		}

		/// <summary>
		/// Passes the whole configuration buffer in one call and returns the COM method's out flag.
		/// </summary>
		public bool WriteConfig(byte[] AData)
		{
			bool lResult;
			this.directControllerCOMSink.DirectControllerCOM.WriteConfig(AData, out lResult);
			return lResult;
		}
		
		/// <summary>
		/// Only the file name is passed; the wrapper neither opens nor checks the file.
		/// </summary>
		public bool WriteFirmware(string AFWFileName)
		{
			bool lResult;
			this.directControllerCOMSink.DirectControllerCOM.WriteFirmware(AFWFileName, out lResult);
			return lResult;
		}
		#endregion
        #region Public properties
        /// <summary>
        /// Like every property below, reads or writes the COM object directly, with no caching or
        /// validation in the wrapper.
        /// </summary>
        public bool AutoDetect
        {
            get 
            {
                return this.directControllerCOMSink.DirectControllerCOM.AutoDetect;
            }

            set
            {
                this.directControllerCOMSink.DirectControllerCOM.AutoDetect = value;
            }
        }

        /// <summary>
        /// The port value is passed through as a uint with no range check.
        /// </summary>
        public uint COM
        {
            get
            {
                return this.directControllerCOMSink.DirectControllerCOM.COM;
            }

            set
            {
                this.directControllerCOMSink.DirectControllerCOM.COM = value;
            }
        }

        public bool CommCanRepeat
        {
            get
            {
                return this.directControllerCOMSink.DirectControllerCOM.CommCanRepeat;
            }

            set
            {
                this.directControllerCOMSink.DirectControllerCOM.CommCanRepeat = value;
            }
        }

        public ushort CommMaxRepeat
        {
            get
            {
                return this.directControllerCOMSink.DirectControllerCOM.CommMaxRepeat;
            }

            set
            {
                this.directControllerCOMSink.DirectControllerCOM.CommMaxRepeat = value;
            }
        }

        /// <summary>
        /// Read-only: the wrapper offers no setter.
        /// </summary>
        public bool CommRunning
        {
            get
            {
                return this.directControllerCOMSink.DirectControllerCOM.CommRunning;
            }
        }

        public uint CommTimeout
        {
            get
            {
                return this.directControllerCOMSink.DirectControllerCOM.CommTimeout;
            }

            set
            {
                this.directControllerCOMSink.DirectControllerCOM.CommTimeout = value;
            }
        }


        /// <summary>
        /// Signed byte, passed through unchanged in both directions.
        /// </summary>
        public sbyte ContrAddress
        {
            get
            {
                return this.directControllerCOMSink.DirectControllerCOM.ContrAddress;
            }

            set
            {
                this.directControllerCOMSink.DirectControllerCOM.ContrAddress = value;
            }
        }

        /// <summary>
        /// Write-only, as is ReadFirstBlockOnly: callers cannot read the value back through the
        /// wrapper.
        /// </summary>
        public int Length100Percent
        {
            set
            {
                this.directControllerCOMSink.DirectControllerCOM.Length100Percent = value;
            }
        }

        /// <summary>
        /// The casts convert between the wrapper's type and the COM type in both directions; if
        /// both are enums the mapping is by numeric value, so their members must keep the same
        /// numbers. Priority and Velocity follow the same pattern.
        /// </summary>
        public Parity Parity
        {
            get
            {
                return (Parity)this.directControllerCOMSink.DirectControllerCOM.Parity;
            }

            set
            {
                this.directControllerCOMSink.DirectControllerCOM.Parity = (TParityCOM)value;
            }
        }

        public ThreadPriority Priority
        {
            get
            {
                return (ThreadPriority)this.directControllerCOMSink.DirectControllerCOM.Priority;
            }

            set
            {
                this.directControllerCOMSink.DirectControllerCOM.Priority = (TThreadPriorityCOM)value;
            }
        }

        public bool ReadFirstBlockOnly
        {
            set
            {
                this.directControllerCOMSink.DirectControllerCOM.ReadFirstBlockOnly = value;
            }
        }

        public Velocity Velocity
        {
            get
            {
                return (Velocity)this.directControllerCOMSink.DirectControllerCOM.Velocity;
            }

            set
            {
                this.directControllerCOMSink.DirectControllerCOM.Velocity = (TVelocityCOM)value;
            }
        }
        #endregion
    }
}
