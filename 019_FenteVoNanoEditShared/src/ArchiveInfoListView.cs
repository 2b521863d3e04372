using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Configuration;
using FenteVo.NanoEdit.Shared.Properties;

namespace FenteVo.NanoEdit.Shared
{
	/// <summary>
	/// Displays information header from archive.
	/// </summary>
	/// <seealso cref="InteliNanoArchive"/>
	/// <seealso cref="UserControl"/>
	/// <seealso cref="IArchiveControl"/>
	public class ArchiveInfoListView : UserControl, IArchiveControl, IExternalTextsControl
	{
		/// <summary>
		/// Basic info.
		/// </summary>
		private class BasicInfo : List<InfoItem>
		{
			private InteliNanoArchive _archive;

			/// <summary>
			/// Initializes a new instance of the <see cref="BasicInfo"/> class.
			/// </summary>
			/// <param name="archive">The archive.</param>
			public BasicInfo(InteliNanoArchive archive)
			{
				_archive = archive;

				// Runs from the constructor, so items are added while a derived ExtendedInfo is
				// still being built. _archive must be assigned first because Init reads it.
				Init();
			}

			/// <summary>
			/// Adds the specified name.
			/// </summary>
			/// <param name="name">Name of the item.</param>
			/// <param name="value">The value.</param>
			public void Add(string name, string value)
			{
				Add(new InfoItem(this, name, value));
			}

			/// <summary>
			/// Initializes this instance.
			/// </summary>
			private void Init()
			{
				// Keys are user-text identifiers. InfoItem.Name turns them into display names.
				Add(@"aicSerialNumber", SerialNumber);
				Add(@"aicIdString", Archive.IdString);
				Add(@"aicControllerId", Archive.Cfg.Header.ControllerId.ToString());
				Add(@"aicApplicationVersion", Archive.Cfg.Header.ApplicationVersionAsString);
				Add(@"aicApplicationBranch", Archive.Cfg.Header.ApplicationBranch.ToString());
				Add(@"aicConfigFormat", Archive.Cfg.Header.ConfigFormat.ToString());
				Add(@"aicConfigCreator", Archive.Cfg.CfgCreator.ToString());
			}

			/// <summary>
			/// Gets the serial number.
			/// </summary>
			/// <value>
			/// The serial number.
			/// </value>
			public string SerialNumber
			{
				// Eight hex digits, zero-padded: a serial number of 0x1A2B shows as 00001A2B.
				get { return string.Format(@"{0:X8}", Archive.SerialNumber); }
			}

			/// <summary>
			/// Gets the archive.
			/// </summary>
			/// <value>
			/// The archive.
			/// </value>
			public InteliNanoArchive Archive
			{
				get { return _archive; }
			}
		}

		/// <summary>
		/// Extended info.
		/// </summary>
		private class ExtendedInfo : BasicInfo
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="ExtendedInfo"/> class.
			/// </summary>
			/// <param name="archive">The archive.</param>
			public ExtendedInfo(InteliNanoArchive archive)
				: base(archive)
			{ }
		}

		/// <summary>
		/// Info item.
		/// </summary>
		private class InfoItem
		{
			private BasicInfo _parent;

			/// <summary>
			/// Initializes a new instance of the <see cref="InfoItem"/> class.
			/// </summary>
			/// <param name="parent">The parent.</param>
			/// <param name="key">The name.</param>
			/// <param name="value">The value.</param>
			public InfoItem(BasicInfo parent, string key, string value)
			{
				_parent = parent;

				Key = key;
				Value = value;
			}

			/// <summary>
			/// Gets the key.
			/// </summary>
			/// <value>
			/// The key.
			/// </value>
			public string Key { get; private set; }
			/// <summary>
			/// Gets the name.
			/// </summary>
			/// <value>
			/// The name.
			/// </value>
			public string Name
			{
				// Looked up on each read, but the list view copies it when filled, so a text
				// change shows only after Init runs again.
				get { return UserTexts.GetText(Key); }
			}
			/// <summary>
			/// Gets the value.
			/// </summary>
			/// <value>
			/// The value.
			/// </value>
			public string Value { get; private set; }

			/// <summary>
			/// Gets the user texts.
			/// </summary>
			/// <value>
			/// The user texts.
			/// </value>
			public UserTextsXml UserTexts
			{
				get { return _parent.Archive.UserTexts; }
			}
		}

		private InteliNanoArchive _archive;
		private bool _extended;

		private IContainer components;
		private ListView listView;
		private ColumnHeader columnName;
		private ColumnHeader columnValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="ArchiveInfoListView"/> class.
		/// </summary>
		public ArchiveInfoListView()
		{
			InitializeComponent();

			// Stored widths replace the 180-pixel widths set by InitializeComponent.
			LoadSettings();
		}

		/// <summary>
		/// Inits this instance.
		/// </summary>
		private void Init()
		{
			// With no archive, the rows already shown are kept.
			if (Archive == null)
				return;

			BasicInfo items = Extended
				? new ExtendedInfo(Archive)
				: new BasicInfo(Archive);

			// BeginUpdate stops redrawing while rows are replaced. EndUpdate sits in finally so
			// drawing resumes even if reading a row throws.
			listView.BeginUpdate();
			try
			{
				listView.Items.Clear();
				foreach (InfoItem item in items)
					listView.Items.Add(item.Name).SubItems.Add(item.Value);
			}
			finally
			{
				listView.EndUpdate();
			}
		}

		/// <summary>
		/// Update control's texts.
		/// </summary>
		/// <param name="userTexts">The user texts.</param>
		public void UpdateTexts(UserTextsXml userTexts)
		{
			columnName.Text = userTexts.GetText(@"netArchiveInfoItemName");
			columnValue.Text = userTexts.GetText(@"netArchiveInfoItemValue");
		}

		/// <summary>
		/// Save column widths
		/// </summary>
		public void SaveSettings()
		{
			Settings.Default.ArchiveInfoColumnNameWidth = columnName.Width;
			Settings.Default.ArchiveInfoColumnValueWidth = columnValue.Width;
		}

		/// <summary>
		/// Load column widths
		/// </summary>
		public void LoadSettings()
		{
			columnName.Width = Settings.Default.ArchiveInfoColumnNameWidth;
			columnValue.Width = Settings.Default.ArchiveInfoColumnValueWidth;
		}

		/// <summary>
		/// Gets or sets the archive.
		/// </summary>
		/// <value>
		/// The archive.
		/// </value>
		public InteliNanoArchive Archive
		{
			get { return _archive; }
			set
			{
				_archive = value;

				// Every assignment rebuilds the list, even when the same archive is assigned
				// again.
				Init();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="ArchiveInfoListView"/> is extended.
		/// </summary>
		/// <value>
		///   <c>true</c> if extended; otherwise, <c>false</c>.
		/// </value>
		public bool Extended
		{
			get { return _extended; }
			set
			{
				_extended = value;
				// Switching between basic and extended info rebuilds the list for the current
				// archive.
				Init();
			}
		}

		/// <summary>
		/// Gets or sets the background color.
		/// </summary>
		/// <value>The background color.</value>
		public override System.Drawing.Color BackColor
		{
			get
			{
				return base.BackColor;
			}

			set
			{
				try
				{
					base.BackColor = value;
					// The list view fills the whole control, so it takes the same color.
					listView.BackColor = value;
				}
				catch {}
			}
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
			this.listView = new ListView();
			this.columnName = new ColumnHeader();
			this.columnValue = new ColumnHeader();
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.AutoArrange = false;
			this.listView.BackColor = SystemColors.Control;
			this.listView.BorderStyle = BorderStyle.None;
			this.listView.Columns.AddRange(new ColumnHeader[] {
				this.columnName,
				this.columnValue});
			this.listView.Dock = DockStyle.Fill;
			this.listView.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
			this.listView.FullRowSelect = true;
			this.listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.listView.HideSelection = false;
			this.listView.Location = new Point(0, 0);
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.Size = new Size(428, 326);
			this.listView.TabIndex = 0;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = View.Details;
			// 
			// columnName
			// 
			this.columnName.Text = "Name";
			this.columnName.Width = 180;
			// 
			// columnValue
			// 
			this.columnValue.Text = "Value";
			this.columnValue.Width = 180;
			// 
			// ArchiveInfoListView
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.listView);
			this.Name = "ArchiveInfoListView";
			this.Size = new Size(428, 326);
			this.ResumeLayout(false);
		}
	}
}
