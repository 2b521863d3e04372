/*
 * A user control that lets the user choose which ESF-type ECU is configured in an archive's
 * configuration, using a sorted list box, an "is configured" check box, a description panel and a
 * per-item tooltip. Setting EcuList fills the list. UpdateTexts stores the texts and calls Init,
 * which reads Archive.Cfg.SubTables.ConfiguredEcu and mirrors it into the controls, showing a
 * warning label when the configured code or version is not in the list. User choices go through
 * ConfigureEsf, which configures or unconfigures through EcuConfigurator and then runs Init again.
 * Archive and EcuList must be set before UpdateTexts, because Init reads both.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenteVo.ExternalUserTexts;
using FenteVo.Library.EngineControlUnit;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared
{
  public partial class EcuConfiguration : UserControl, IArchiveControl, IExternalTextsControl
  {
    /// <summary>
    /// Code of the list item that ticking the check box selects.
    /// </summary>
    private const int EsfEcuCode = 255;

    private UserTextsXml _userTexts;
    /// <summary>
    /// Text key and arguments for unknownEcuLabel, kept so DoUpdateTexts can format the label again
    /// after the texts change.
    /// </summary>
    private string _unknownEcuFormat;
    private object[] _unknownEcuFormatArguments;
    /// <summary>
    /// True while this control changes the selection or check state itself, so the event handlers
    /// skip reconfiguring the archive.
    /// </summary>
    private bool _selectingEsf;
    private InteliNanoArchive _archive;
    private EcuList _ecuList;

    #region IExternalTextsControl

    public void UpdateTexts(UserTextsXml userTexts)
    {
      // Order matters: captions are refreshed first, then Init syncs the controls with the
      // archive's configured ECU.
      _userTexts = userTexts;
      DoUpdateTexts();
      Init();
    }

    public InteliNanoArchive Archive
    {
      get { return _archive; }
      set
      {
        _archive = value; 
      }
    }

    public EcuList EcuList
    {
      get { return _ecuList; }
      // Rebuilding the list clears any selection; Init is not run here, so the controls match the
      // archive only after UpdateTexts.
      set { _ecuList = value; InitTypeListBox(); }
    }

    public Image Pictogram
    {
      get { return pictogramPictureBox.Image; }

      set 
      { 
        pictogramPictureBox.Image = value; 
        groupBoxECU.BackColor = Color.Transparent; 
      }
    }
    
    /// <summary>
    /// The new colour is also applied to the description box and list box; any exception while
    /// setting it is swallowed.
    /// </summary>
    public override Color BackColor
    {
      get { return base.BackColor; } 
      set 
      { 
        try
        { 
          base.BackColor = value; 
          descriptionRichTextBox.BackColor = value;
          typeListBox.BackColor = value;                   
        }
        catch { }
      }
    }

    #endregion

    #region TypeListBox control

    private void typeListBox_MouseMove(object sender, MouseEventArgs e)
    {
      // IndexFromPoint returns -1 when the pointer is over no item, and the range check in
      // ShowToolTipForTypeListBoxItemIndex ignores that.
      ShowToolTipForTypeListBoxItemIndex(typeListBox.IndexFromPoint(e.Location));
    }

    private void typeListBox_MouseLeave(object sender, EventArgs e)
    {
      toolTipECUType.Hide(typeListBox);
    }

    private void ConfiguredCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      // Ignore changes made by the code itself.
      if (_selectingEsf) return;

      // Ticking selects the item with code 255, and that selection change configures it. With no
      // such item the box is unticked again; the flag is not set, so that re-enters this handler
      // and takes the unchecked branch.
      if (ecuIsConfiguredCheckBox.Checked)
      {
        // select ESF
        foreach (EcuListItem item in typeListBox.Items)
        {
          if (item.Code == EsfEcuCode)
          {
            typeListBox.SelectedItem = item;
            return;
          }
        }
        ecuIsConfiguredCheckBox.Checked = false;
      }      
      else
      {
        // Setting SelectedItem to null when nothing is selected raises no SelectedIndexChanged, so
        // unconfiguring is called directly here; otherwise clearing the selection does it through
        // that handler.
        if (typeListBox.SelectedItem == null)
        {
          ConfigureEsf(null);
        }
        typeListBox.SelectedItem = null;
      }
    }

    private void typeListBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (!_selectingEsf)
      {
        ConfigureEsf((EcuListItem)typeListBox.SelectedItem);
      }

      // The check box is synced from the archive under the guard, so it does not re-enter
      // ConfiguredCheckBox_CheckedChanged.
      _selectingEsf = true;
      try
      {
        ecuIsConfiguredCheckBox.Checked = Archive.Cfg.SubTables.ConfiguredEcu.Configured;
      }
      finally
      {
        _selectingEsf = false;
      }

      UpdateDescription((EcuListItem) typeListBox.SelectedItem);
    }

    private void ShowToolTipForTypeListBoxItemIndex(int itemIndex)
    {
      if (itemIndex >= 0 && itemIndex < typeListBox.Items.Count)
      {
        var item = (EcuListItem)typeListBox.Items[itemIndex];
        string title = GetEcuName(item);
        string text = GetEcuDescription(item);

        // MouseMove fires repeatedly over the same item, so the tooltip is set again only when its
        // title or text changes.
        if (toolTipECUType.ToolTipTitle != title
          || toolTipECUType.ToolTipText != text)
        {
          toolTipECUType.ToolTipTitle = title;
          toolTipECUType.ToolTipText = text;
          toolTipECUType.SetToolTip(typeListBox);
        }
      }
    }


    private void InitTypeListBox()
    {
      typeListBox.Items.Clear();
      if (EcuList != null)
      {
        foreach (EcuListItem item in EcuList.Items)
        {
          // Type is tested as bit flags: an item is listed when its Esf bit is set, whatever other
          // bits it has.
          if ((item.Type & EcuList.EcuListItemType.Esf) != 0)
          {
            typeListBox.Items.Add(item);
          }
        }
      }
    }

    private void SelectEcuInTypeListBoxOnly(EcuListItem ecuListItem)
    {
      _selectingEsf = true;
      try
      {
        typeListBox.SelectedItem = ecuListItem;
      }
      finally
      {
        _selectingEsf = false;
      }
    }

    private void SelectIsEcuConfiguredCheckBoxOnly(bool isEcuConfigured)
    {
      _selectingEsf = true;
      try
      {
        ecuIsConfiguredCheckBox.Checked = isEcuConfigured;
      }
      finally
      {
        _selectingEsf = false;
      }
    }

    private void Init()
    {
      if (EcuList == null)
      {
        Visible = false;
        // Uses _archive, so Archive must already be set even when the list is missing.
        string msg = string.Format(_archive.UserTexts.GetText("neeEcuListDoesntExists"), 
          NanoEditPaths.GetEcuListName() );
        string caption = _archive.UserTexts.GetText("neeDialogCaption");
        MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      else
      {
        var configuredEcu = Archive.Cfg.SubTables.ConfiguredEcu;
        if (configuredEcu.Configured)
        {
          EcuListItem found = null;
          // The configured ECU is matched by code first; its version is checked afterwards.
          foreach (EcuListItem item in typeListBox.Items)
          {
            if (item.Code == configuredEcu.EngineCode)
            {
              found = item;
              break;
            }
          }
          if (found != null)
          {
            SelectEcuInTypeListBoxOnly(found);
            // Codes match but major or minor differs, for example configured 3.0 against list 3.1:
            // the selection is cleared and the label shows the list name, "3.0" and the list
            // version.
            if (found.Version.Major != configuredEcu.EsfMajorVersion 
              || found.Version.Minor != configuredEcu.EsfMinorVersion)
            {
              SelectEcuInTypeListBoxOnly(null);
              _unknownEcuFormat = "netUnknownEcuVersion";
              string configuredVersion = string.Format("{0}.{1}", configuredEcu.EsfMajorVersion, configuredEcu.EsfMinorVersion);
              _unknownEcuFormatArguments = new object[] { found.Name, configuredVersion, found.Version };
              DoUpdateTexts();
              unknownEcuLabel.Visible = true;
            }
          }
          else
          {
            SelectEcuInTypeListBoxOnly(null);
            // The code is not in the list, so the check box is ticked explicitly and the label
            // shows, for example, 12 "name" with the configured version.
            SelectIsEcuConfiguredCheckBoxOnly(true);
            _unknownEcuFormat = "netUnknownEcuCode";
            string ecuCode = configuredEcu.EngineCode + " \"" + configuredEcu.Name + "\"";
            string configuredVersion = string.Format("{0}.{1}", configuredEcu.EsfMajorVersion, configuredEcu.EsfMinorVersion);
            _unknownEcuFormatArguments = new object[] { ecuCode, configuredVersion };
            DoUpdateTexts();
            unknownEcuLabel.Visible = true;
           }
          
        }
        else
        {
          // Not configured: controls are cleared and the warning label hidden.
          typeListBox.SelectedItem = null;
          ecuIsConfiguredCheckBox.Checked = false;
          unknownEcuLabel.Visible = false;
        }
      }
    }

    #endregion

    #region Texts & Description

    private string GetEcuName(EcuListItem item)
    {
      string lselectedName = "";
      if (item != null)
      {
        lselectedName = item.ToString();
      }

      return lselectedName;
    }

    private string GetEcuDescription(EcuListItem item)
    {
      string lselectedDescription = "";
      if (item != null)
      {
        bool textExists = false;
        if (_userTexts != null)
        {
          // The text key is ExternalTextCode.EcuDescription followed by the code. The item's own
          // Description is used when there are no user texts or the key is missing.
          lselectedDescription = _userTexts.GetText(ExternalTextCode.EcuDescription + item.Code.ToString(), out textExists);
        }

        if (!textExists)
        {
          lselectedDescription = item.Description;
        }
      }

      return lselectedDescription;
    }

    private string GetEcuNameAndDescription(EcuListItem item)
    {
      string ldescription = "";
      if (item != null)
      {
        // Name on the first line, description below; empty when no item is selected.
        ldescription = GetEcuName(item) + Environment.NewLine + GetEcuDescription(item);
      }

      return ldescription;
    }

    private void UpdateDescription(EcuListItem item)
    {
      // Caret and scroll are reset to the top before the text is replaced.
      descriptionRichTextBox.Select(0, 0);
      descriptionRichTextBox.ScrollToCaret();
      descriptionRichTextBox.Text = GetEcuNameAndDescription(item);
      MarkTextInTextBox(descriptionRichTextBox, GetEcuName(item), FontStyle.Bold);
    }

    private void MarkTextInTextBox(RichTextBox richTextBox, string textToMark, FontStyle fontStyle)
    {
      // The whole text is reset to the message box font first, then the first occurrence of
      // textToMark gets the style. An empty textToMark is found at 0 with length 0, so nothing is
      // styled.
      richTextBox.Select(0, richTextBox.Text.Length);
      richTextBox.SelectionFont = SystemFonts.MessageBoxFont;
      int position = richTextBox.Text.IndexOf(textToMark);
      if (position >= 0)
      {
        int length = textToMark.Length;
        richTextBox.Select(position, length);
        richTextBox.SelectionFont = new Font(SystemFonts.MessageBoxFont, fontStyle);
      }
    }

    #endregion

    /// <summary>
    /// Configures the archive with the chosen ECU file, or unconfigures it for null. Every non-null
    /// path ends in Init, so the controls always show the archive's resulting state.
    /// </summary>
    private void ConfigureEsf(EcuListItem ecuListItem)
    {
      unknownEcuLabel.Visible = false;
      // A new configurator over Archive.Cfg is made on each call and gets the current
      // RulesAnalyser.
      EcuConfigurator configurator = new EcuConfigurator(Archive.Cfg);
      configurator.RulesAnalyser = RulesAnalyser;
      if (ecuListItem == null)
      {
        configurator.UnconfigureEcu();
      }
      else
      {
        Application.UseWaitCursor = true;
        Cursor = Cursors.WaitCursor;
        try
        {
          var ecuFile = ecuListItem.EcuFile;
          if (ecuFile == null)
          {
            // A missing ECU file is reported through the catch below, using the file path as the
            // message.
            throw new System.IO.FileNotFoundException(ecuListItem.FullFileName);
          }
          else
          {
            // The list version and the loaded file's version differ. Answering No returns without
            // configuring, but the finally block still runs Init.
            if (ecuListItem.Version.Major != ecuFile.Version.Major
                || ecuListItem.Version.Minor != ecuFile.Version.Minor)
            {
              string caption = _userTexts.GetText("netEcuVersionErrorDialogTitle");
              if (MessageBox.Show(string.Format(_userTexts.GetText("netEcuVersionErrorDialogMessage"), 
                  ecuListItem.Name, ecuListItem.Version, ecuFile.Version),
                caption, 
                MessageBoxButtons.YesNo, 
                MessageBoxIcon.Error) == DialogResult.No)
              {
                return;
              }
            }
            configurator.ConfigureEcu(ecuFile);
          }
        }
        catch (Exception exc)
        {
          string caption = _userTexts.GetText("neeDialogCaption");
          string message = _userTexts.GetText("neeCantConfigureECU");
          // A missing file leaves the configuration unchanged. Any other error unconfigures the
          // ECU after the message.
          if (exc is System.IO.FileNotFoundException)
          {
            string reason = _userTexts.GetText("neeFileNotFound");
            reason = string.Format(reason, exc.Message);
            message = string.Format(message, reason);
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
          else
          {
            message = string.Format(message, exc.Message);
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            configurator.UnconfigureEcu();
          }
        }
        finally
        {
          // Restores the controls from the archive and resets both wait cursors, whether
          // configuring succeeded, failed or was cancelled.
          Init();
          Application.UseWaitCursor = false;
          Cursor = Cursors.Default;
        }
      }
    }

    private void DoUpdateTexts()
    {
      if (_userTexts != null)
      {
        ecuIsConfiguredCheckBox.Text = _userTexts.GetText("netEcuIsConfigured");
        groupBoxECU.Text = _userTexts.GetText("netEcuType");
        groupBoxECUDescription.Text = _userTexts.GetText("netEcuDescription");
        if (!string.IsNullOrEmpty(_unknownEcuFormat))
        {
          // Formatted from the stored key and arguments, so a text change also updates the warning
          // label.
          unknownEcuLabel.Text = string.Format(_userTexts.GetText(_unknownEcuFormat), _unknownEcuFormatArguments);
        }
        UpdateDescription((EcuListItem)typeListBox.SelectedItem);
      }
    }

    /// <summary>
    /// Handed to every EcuConfigurator that ConfigureEsf creates.
    /// </summary>
    public RulesAnalyser RulesAnalyser { get; set; }

    public EcuConfiguration()
    {
      InitializeComponent();

      // Starts as an empty argument array until Init stores the real arguments.
      _unknownEcuFormatArguments = new object[] {};
    }


  }
}
