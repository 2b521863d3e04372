/*
 * Builds a TreeView from the configuration tree XML loaded in the constructor, shows only the
 * nodes whose sub-tables exist in the archive's configuration, and adds child nodes for setpoint
 * groups, user curves, inputs and outputs. Setting Archive rebuilds the tree from scratch and
 * applies each node's initial expand state. UpdateTexts and editor change notifications rebuild it
 * through UpdateTree, which uses TreeNodesSaver to restore expansion and selection. On each
 * selection the AfterSelect handler builds an editor control for the node's tag and passes it out
 * through SelectionChanged. Editors can navigate back into the tree by raising events that carry a
 * node tag, which SelectNode resolves.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Windows.Forms.DataVisualization.Charting;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using FenteVo;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit;
using FenteVo.Cooperation;
using FenteVo.NanoEdit.Configuration;
using FenteVo.NanoEdit.Programmer;
using FenteVo.NanoEdit.Shared;
using FenteVo.NanoEdit.Shared.BackPanel;
using FenteVo.NanoEdit.Shared.IntroTextEdit;
using FenteVo.NanoEdit.Shared.NanoCurveEdit;
using FenteVo.Library.EngineControlUnit;
using FenteVo.NanoEdit.UsbDevices;
using FenteVo.Controller.Common;

namespace FenteVo.NanoEdit.Shared
{
	public partial class ConfigurationTree : UserControl, IArchiveControl, IExternalTextsControl
	{
		#region private fields

		private TreeView	configurationTreeView;
		/// <summary>
		/// Editor built by the last AfterSelect, or null when the tag matched no case; SaveSettings
		/// reads it before it is replaced.
		/// </summary>
		private Control		_selectedControl;
		/// <summary>
		/// Written only through the Archive setter, which also rebuilds the tree.
		/// </summary>
		private InteliNanoArchive _archive;
		/// <summary>
		/// Loaded once in the constructor and reused as the node layout for every rebuild, so its
		/// ConfigurationNode objects become the tags of the top-level tree nodes each time.
		/// </summary>
		private	ConfigurationTreeXml	_treeXml;
		private DimensionConvertXml	_dimensionsConvert;

		#endregion


		#region private classes

		/// <summary>
		/// Snapshots expansion and selection so they survive a Clear and rebuild: call Save on the
		/// old nodes, rebuild, then Load, which matches rebuilt nodes to saved states by Tag plus
		/// Text or Name as Type says.
		/// </summary>
		private class TreeNodesSaver
		{
			#region private classes
			private class NodeState
			{
				/// <summary>
				/// A null node, as with no selection, leaves every property at its default: null
				/// Tag, Text and Name, and Expanded false.
				/// </summary>
				public NodeState(TreeNode node)
				{
					if (node != null)
					{
						Tag = node.Tag;
						Text = node.Text;
						Name = node.Name;
						Expanded = node.IsExpanded;
					}
				}

				public object Tag
				{
					get;
					set;
				}

				public string Text
				{
					get;
					set;
				}

				public string Name
				{
					get;
					set;
				}

				public bool Expanded
				{
					get;
					set;
				}
			}
			#endregion

			#region private properties

			List<NodeState> _states;
			NodeState _selectedNode;
			SaveType _type;
			
			#endregion

			#region private methods

			/// <summary>
			/// Tags are compared with object.Equals, so a rebuilt node matches only if its tag
			/// equals the saved one; an unknown SaveType matches nothing.
			/// </summary>
			private bool Equals(TreeNode node, NodeState nodeState)
			{
				switch (Type)
				{
					case SaveType.Tag:
						return object.Equals(nodeState.Tag, node.Tag);

					case SaveType.TagAndText:
						return object.Equals(nodeState.Tag, node.Tag) && object.Equals(nodeState.Text, node.Text);

					case SaveType.TagAndName:
						return object.Equals(nodeState.Tag, node.Tag) && object.Equals(nodeState.Name, node.Name);

					default:
						return false;
				}
			}


			/// <summary>
			/// Linear search that returns the first matching state, so nodes with equal keys all
			/// take the state saved for the first of them.
			/// </summary>
			private NodeState FindState(TreeNode node)
			{
				foreach (NodeState state in _states)
				{
					if (Equals(node, state))
					{
						return state;
					}
				}

				return null;
			}


			/// <summary>
			/// Depth-first pre-order search; returns the first match, or null if none matches.
			/// </summary>
			private TreeNode FindTreeNode(TreeNodeCollection nodes, NodeState nodeState)
			{
				foreach (TreeNode node in nodes)
				{
					TreeNode foundNode;

					if (Equals(node, nodeState))
					{
						foundNode = node;
					}
					else
					{
						foundNode = FindTreeNode(node.Nodes, nodeState);
					}

					if (foundNode != null)
					{
						return foundNode;
					}
				}

				return null;
			}

			#endregion

			#region public types
			public enum SaveType { Tag, TagAndText, TagAndName }
			#endregion

			#region public methods
			public TreeNodesSaver(SaveType type = SaveType.TagAndText)
			{
				_states = new List<NodeState>();
				_type = type;
			}


			/// <summary>
			/// Appends a state for each node in pre-order, recursing into children, so the list
			/// holds the whole tree flattened.
			/// </summary>
			public void SaveNodeStates(TreeNodeCollection nodes)
			{
				foreach (TreeNode node in nodes)
				{
					NodeState state = new NodeState(node);

					_states.Add(state);

					SaveNodeStates(node.Nodes);
				}
			}


			/// <summary>
			/// Nodes with no saved state keep the state they were created with; parents are handled
			/// before their children.
			/// </summary>
			public void LoadNodeStates(TreeNodeCollection nodes)
			{
				foreach (TreeNode node in nodes)
				{
					NodeState state = FindState(node);

					if (state != null)
					{
						if (state.Expanded)
						{
							node.Expand();
						}
						else
						{
							node.Collapse();
						}
					}

					LoadNodeStates(node.Nodes);
				}
			}


			public void SaveSelectedNode(TreeView treeView)
			{
				_selectedNode = new NodeState(treeView.SelectedNode);
			}


			/// <summary>
			/// Setting SelectedNode raises AfterSelect when the handler is attached; if nothing
			/// matches the selection is cleared to null.
			/// </summary>
			public void LoadSelectedNode(TreeView treeView)
			{
				treeView.SelectedNode = FindTreeNode(treeView.Nodes, _selectedNode);
			}


			/// <summary>
			/// States are saved before the selection, mirrored in Load so expansion is restored
			/// before the selected node is set.
			/// </summary>
			public void Save(TreeView treeView)
			{
				SaveNodeStates(treeView.Nodes);
				SaveSelectedNode(treeView);
			}


			public void Load(TreeView treeView)
			{
				LoadNodeStates(treeView.Nodes);
				LoadSelectedNode(treeView);
			}
			
			#endregion

			#region public properties
			public SaveType Type { get { return _type; } }
			#endregion
		}
		#endregion

		#region public types

		public delegate void SelectionChange(object sender, ConfigurationTreeSelectionChangeArgs e);

		#endregion

		#region events

		/// <summary>
		/// Selection of treeview node changed
		/// </summary>
		[Description("User selected configuration node")]
		public event SelectionChange SelectionChanged;

		#endregion

		#region public properties

		/// <summary>
		/// Get user selected node of configuration
		/// </summary>
		public ConfigurationNode SelectedConfigurationNode
		{
			// Null when nothing is selected or when the selected node carries a CfgFilledNode tag
			// rather than a ConfigurationNode.
			get
			{
				if (configurationTreeView.SelectedNode != null)
				{
					return configurationTreeView.SelectedNode.Tag as ConfigurationNode;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Archive object
		/// </summary>
		public InteliNanoArchive Archive
		{
			get
			{
				return _archive;
			}
			// Each assignment rebuilds the whole tree, even for the same archive; null leaves the
			// tree empty.
			set
			{
				_archive = value;

				InitTree();
			}
		}


		/// <summary>
		/// Configuration tree data
		/// </summary>
		public ConfigurationTreeXml TreeXml
		{
			get
			{
				return _treeXml;
			}
		}

		public LocalIconsDatabase LocalIcons
		{
			get;
			set;
		}

		public BackPanelFile BackPanelFile
		{
			get;
			set;
		}

		public RulesAnalyser RulesAnalyser
		{
			get;
			set;
		}


		/// <summary>
		/// Filled lazily by LoadEcuList on the first ECU selection; stays null while the list file
		/// is absent.
		/// </summary>
		public EcuList EcuList { get; private set; }

		/// <summary>
		/// Information about lenght conversion and rounding for different localizations.
		/// </summary>
		[Browsable(false)]
		public DimensionConvertXml DimensionsConvert
		{
			get
			{
				return _dimensionsConvert;
			}
		}


		[Category("Help")]
		[Description("Help provider for application help - NanoEdit")]
		public HelpProvider ApplicationHelpProvider
		{
			get;
			set;
		}

		[Category("Help")]
		[Description("Help provider for controller help - InteliNano")]
		public HelpProvider ControllerHelpProvider
		{
			get;
			set;
		}

		#endregion

		#region event handlers


		/// <summary>
		/// Event handler for configuration tree view
		/// </summary>
		private void configurationTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Runs while _selectedControl is still the outgoing editor, so a curve editor's
			// splitter position is stored before it is dropped.
			SaveSettings();

			_selectedControl = null;

			// Tree nodes carry one of two tag kinds: ConfigurationNode for XML-defined nodes,
			// CfgFilledNode for generated children.
			if (e.Node.Tag is ConfigurationNode)
			{
				ConfigurationNode configurationNode = (ConfigurationNode)e.Node.Tag;

				switch (configurationNode.Type)
				{
					case NodeType.IntroText:

						IntroTextEdit.IntroTextEdit editor = new IntroTextEdit.IntroTextEdit();

						editor.ControllerPicture = configurationNode.Picture;
						editor.IntroText = Archive.Cfg.SubTables.IntroText;

						_selectedControl = editor;
						break;


					// Outputs and Inputs build the same back panel view and differ only in
					// AutoScroll and the terminal group shown.
					case NodeType.Outputs:
						BackPanelOverview backPanelOutputs;

						backPanelOutputs = new BackPanelOverview();
						backPanelOutputs.Padding = new Padding(5);

						backPanelOutputs.Cfg = Archive.Cfg;
						backPanelOutputs.BackPanelFile = BackPanelFile;
						// Clicking a terminal raises TerminalSelected with a node tag, which
						// SelectNode resolves and selects in the tree.
						backPanelOutputs.TerminalSelected += SelectNode;

						backPanelOutputs.ConfigurationGrop = BackPanel.TerminalGroup.Outputs;

						backPanelOutputs.DisplayBackPanel();
						_selectedControl = backPanelOutputs;
						break;

					case NodeType.Inputs:
						BackPanelOverview backPanelInputs;

						backPanelInputs = new BackPanelOverview();
						backPanelInputs.Padding = new Padding(5);
						backPanelInputs.AutoScroll = true;
						backPanelInputs.Cfg = Archive.Cfg;
						backPanelInputs.BackPanelFile = BackPanelFile;
						backPanelInputs.TerminalSelected += SelectNode;

						backPanelInputs.ConfigurationGrop = BackPanel.TerminalGroup.Inputs;

						backPanelInputs.DisplayBackPanel();
						_selectedControl = backPanelInputs;
						break;


					case NodeType.FirmwareUpdate:
						FirmwareUpdate updateEditor = new FirmwareUpdate();

						updateEditor.FirmwareDirectory = NanoEditPaths.GetAppDir();
						
						_selectedControl = updateEditor;
						break;

					// Both info types share one list view; only the Extended flag differs.
					case NodeType.Info:
					case NodeType.ExtendedInfo:
						ArchiveInfoListView infoListView = new ArchiveInfoListView();

						infoListView.Extended = configurationNode.Type == NodeType.ExtendedInfo;
						infoListView.Archive = Archive;

						_selectedControl = infoListView;
						break;

					case NodeType.History:
						HistoryGrid grid = new HistoryGrid();

						grid.Archive = Archive;

						_selectedControl = grid;
						break;

					case NodeType.Icons:
						DataGridView iconGrid = new DataGridView();
						iconGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
						iconGrid.AutoSize = true;

						BindingSource iconSource = new BindingSource();

						// Icons are copied into a BindingSource that feeds the grid below.
						foreach (CfgSupportedIcon icon in Archive.Cfg.SubTables.SupportedIcons.Items)
						{
							iconSource.Add(icon);
						}

						// With auto-generation off, only the five columns added below appear, each
						// headed by its property name.
						iconGrid.AutoGenerateColumns = false;
						iconGrid.DataSource = iconSource;

						DataGridViewColumn column;

						column = new DataGridViewImageColumn();
						column.DataPropertyName = "Image";
						iconGrid.Columns.Add(column);

						column = new DataGridViewTextBoxColumn();
						column.DataPropertyName = "Code";
						iconGrid.Columns.Add(column);

						column = new DataGridViewTextBoxColumn();
						column.DataPropertyName = "Offset";
						iconGrid.Columns.Add(column);

						column = new DataGridViewTextBoxColumn();
						column.DataPropertyName = "Length";
						iconGrid.Columns.Add(column);

						column = new DataGridViewTextBoxColumn();
						column.DataPropertyName = "Size";
						iconGrid.Columns.Add(column);

						foreach (DataGridViewColumn col in iconGrid.Columns)
						{
							col.HeaderText = col.DataPropertyName;
						}
						// Set once the columns are there: Mono's grid sizes on each Columns.Add, over the
						// new-row placeholder's missing cells (ArgumentOutOfRangeException).
						iconGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

						_selectedControl = iconGrid;
						break;

					case NodeType.Ecu:
						// Loads the ECU list if needed; the editor receives null if the file is
						// still missing.
						LoadEcuList();

						EcuConfiguration control = new EcuConfiguration();
						control.RulesAnalyser = RulesAnalyser;
						control.EcuList = EcuList;
						control.Pictogram = configurationNode.Picture;
						control.Archive = Archive;
						_selectedControl = control;
						break;

					default:
						// Any other node type gets a guide view for the selected tree node, whose
						// ItemSelected navigates through SelectNode.
						ConfigurationTreeGuide guide = new ConfigurationTreeGuide();

						guide.BackgroundImage = configurationNode.Picture;

						guide.ItemSelected += SelectNode;

						guide.LocalIcons = LocalIcons;

						guide.Archive = Archive;

						guide.Node = e.Node;
						_selectedControl = guide;
						break;
				}

				if (_selectedControl != null)
				{
					_selectedControl.Dock = DockStyle.Fill;
					_selectedControl.BackColor = configurationNode.Color;
				}

				// Only positive topic ids set help on the editor. ApplicationHelp picks the
				// application provider, but when that provider is null the controller provider is
				// used, so a node with ApplicationHelp true and no application provider gets
				// controller help.
				if (configurationNode.TopicId > 0)
				{
					if (configurationNode.ApplicationHelp && ApplicationHelpProvider != null)
					{
						ApplicationHelpProvider.SetHelpKeyword(_selectedControl, configurationNode.TopicId.ToString());
						ApplicationHelpProvider.SetHelpNavigator(_selectedControl, HelpNavigator.TopicId);
					}
					else if (ControllerHelpProvider != null)
					{
						ControllerHelpProvider.SetHelpKeyword(_selectedControl, configurationNode.TopicId.ToString());
						ControllerHelpProvider.SetHelpNavigator(_selectedControl, HelpNavigator.TopicId);
					}
				}
			}
			else if (e.Node.Tag is CfgFilledNode)
			{
				// The inner Tag holds the configuration object that the Init*Node methods stored
				// on the filled node.
				CfgFilledNode filledNode = (CfgFilledNode)e.Node.Tag;

				if (filledNode.Tag is CfgGroupParameters)
				{
					SetpointsGroup editor = new SetpointsGroup();

					editor.Pictogram = filledNode.Picture;
					editor.Group = (CfgGroupParameters)filledNode.Tag;
					editor.UpdateConfigurationTree += UpdateConfigurationTree;
					editor.DimensionsConvert = DimensionsConvert;

					_selectedControl = editor;
				}
				else if (filledNode.Tag is CfgUserCurve)
				{
					// The selector is shown when the setting is true, and always for the
					// NanoEditU8 product.
					bool withLAI = SettingsXml.GetInstance().GetValueByNameAsBool("showLAISelectorInCurveEdit");

					if (NanoEditPaths.Product == ProgramCode.NanoEditU8)
					{
						withLAI = true;
					}
					NanoCurveEdit.NanoCurveEdit curve = new NanoCurveEdit.NanoCurveEdit((CfgUserCurve)filledNode.Tag, NanoEditPaths.GetPrimaryDimensionsFile(), withLAI);

					curve.CurvesDirectory = NanoEditPaths.GetCurvesDir();

					_selectedControl = curve;
				}
				else if (filledNode.Tag is CfgIO)
				{
					// One IO editor serves inputs and outputs; its terminal and curve events
					// navigate the tree through SelectNode.
					IOEdit editor = new IOEdit();

					editor.HideUnconfigurableFunctions = false;
					editor.Cfg = Archive.Cfg;
					editor.RulesAnalyser = RulesAnalyser;

					editor.BackPanelFile = BackPanelFile;

					editor.TerminalSelected += SelectNode;
					editor.EditUserCurve += SelectNode;

					editor.SelectedIO = (CfgIO)filledNode.Tag;
					_selectedControl = editor;
				}

				if (_selectedControl != null)
				{
					_selectedControl.Dock = DockStyle.Fill;
					_selectedControl.BackColor = filledNode.Color;
				}
			}

			// Raised on every selection, even when no editor was built, in which case subscribers
			// get a null control.
			if (SelectionChanged != null)
			{
				SelectionChanged(this, new ConfigurationTreeSelectionChangeArgs(_selectedControl));
			}
		}

		/// <summary>
		/// Reads the file once; if it is missing, EcuList stays null and the next call tries again.
		/// </summary>
		private void LoadEcuList()
		{
			if(EcuList == null)
			{
				string ecuListName = NanoEditPaths.GetEcuListName();

				if (File.Exists(ecuListName))
				{
					EcuList = new EcuList(ecuListName);
				}
			}


		}

		/// <summary>
		/// Rebuilds matching nodes by tag and text. If the selection was restored, the restore
		/// already raised AfterSelect; if not, subscribers are told with a null control so they
		/// drop the old editor.
		/// </summary>
		private void UpdateConfigurationTree(Object sender, EventArgs e)
		{
			UpdateTree(TreeNodesSaver.SaveType.TagAndText);

			if (configurationTreeView.SelectedNode == null && SelectionChanged != null)
				SelectionChanged(this, new ConfigurationTreeSelectionChangeArgs(null));
		}

		/// <summary>
		/// An unknown tag gives null and clears the selection.
		/// </summary>
		private void SelectNode(Object sender, ConfigurationTreeSelectNodeEventArgs e)
		{
			TreeNode node = FindNodeTag(e.NodeTag, configurationTreeView.Nodes);

			configurationTreeView.SelectedNode = node;
		}


		/// <summary>
		/// With no selection, GetTopicId gives the configuration tree topic in application help;
		/// tags that are not BasicNode give topic 0, which is still shown.
		/// </summary>
		private void configurationTreeView_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			bool appHelp;
			int topicId = GetTopicId(configurationTreeView.SelectedNode, out appHelp);

			if (appHelp && ApplicationHelpProvider != null)
			{
				Help.ShowHelp(this, ApplicationHelpProvider.HelpNamespace, HelpNavigator.TopicId, topicId.ToString());
			}
			else if (ControllerHelpProvider != null)
			{
				Help.ShowHelp(this, ControllerHelpProvider.HelpNamespace, HelpNavigator.TopicId, topicId.ToString());
			}
		}
		#endregion

		#region private methods
		/// <summary>
		/// Pre-order search for the first node whose tag equals the given object, or whose
		/// CfgFilledNode wraps it, so editors can name a target by its configuration object such as
		/// a CfgIO or curve.
		/// </summary>
		private TreeNode FindNodeTag(object tag, TreeNodeCollection nodes)
		{
			TreeNode foundNode = null;

			foreach (TreeNode node in nodes)
			{
				if ((node.Tag is CfgFilledNode && ((CfgFilledNode)node.Tag).Tag.Equals(tag)) || node.Tag.Equals(tag))
				{
					foundNode = node;
				}
				else
				{
					foundNode = FindNodeTag(tag, node.Nodes);
				}

				if (foundNode != null)
				{
					break;
				}
			}

			return foundNode;
		}

		/// <summary>
		/// Matches only ConfigurationNode tags and returns the first node of that type in
		/// pre-order, or null.
		/// </summary>
		private TreeNode FindNodeType(NodeType type, TreeNodeCollection nodes)
		{
			TreeNode foundNode = null;

			foreach (TreeNode node in nodes)
			{
				if (node.Tag is ConfigurationNode && ((ConfigurationNode)node.Tag).Type.Equals(type))
				{
					foundNode = node;
				}
				else
				{
					foundNode = FindNodeType(type, node.Nodes);
				}

				if (foundNode != null)
				{
					break;
				}
			}

			return foundNode;
		}


		/// <summary>
		/// Does nothing without tree data or an archive. The saveType decides how rebuilt nodes are
		/// matched to the saved states.
		/// </summary>
		private void UpdateTree(TreeNodesSaver.SaveType saveType = TreeNodesSaver.SaveType.TagAndText)
		{
			if (TreeXml == null || Archive == null)
			{
				return;
			}

			TreeNodesSaver treeState = new TreeNodesSaver(saveType);

			// Must run before the Clear below, since states are read from the live nodes.
			treeState.Save(configurationTreeView);

			configurationTreeView.BeginUpdate();

			try
			{
				// Mono selects a neighbour of each node that Clear removes and raises AfterSelect,
				// which would build a view for each in turn: the handler is off meanwhile.
				configurationTreeView.AfterSelect -= configurationTreeView_AfterSelect;
				configurationTreeView.Nodes.Clear();
				configurationTreeView.AfterSelect += configurationTreeView_AfterSelect;

				InitTreeNodes(configurationTreeView.Nodes, TreeXml.Nodes);
				// The handler is attached again by now, so restoring the selection raises
				// AfterSelect and a fresh editor is built for it.
				treeState.Load(configurationTreeView);


			}
			finally
			{
				// In finally so an exception during the rebuild still re-enables painting.
				configurationTreeView.EndUpdate();
			}



		}
		#endregion

		#region public methods
		/// <summary>
		/// Null node gives the configuration tree topic with application help; a BasicNode tag
		/// gives its own topic and help flag; any other tag gives 0 with application help.
		/// </summary>
		public static int GetTopicId(TreeNode node, out bool applicationHelp)
		{
			if (node == null)
			{
				applicationHelp = true;
				return ApplicationHelp.TopicId.ConfigurationTree;
			}

			if (node.Tag is BasicNode)
			{
				BasicNode basicNode = (BasicNode)node.Tag;

				applicationHelp = basicNode.ApplicationHelp;

				return basicNode.TopicId;
			}

			applicationHelp = true;
			return 0;
		}


		#endregion		

		#region private methods

		/// <summary>
		/// Adds one child per archive curve that has a filled node with the curve's Index; the
		/// curve is stored in that filled node's Tag, which each rebuild overwrites, so AfterSelect
		/// and FindNodeTag can reach it.
		/// </summary>
		private void InitUserCurvesNode(TreeNode node, ConfigurationNode configurationNode)
		{
			foreach (CfgUserCurve curve in Archive.Cfg.SubTables.Curves.Items)
			{
				CfgFilledNode filledNode = configurationNode.CfgFilledNodes.Node(curve.Index);

				if (filledNode != null)
				{
					TreeNode curveNode = node.Nodes.Add(curve.Name);

					filledNode.Tag = curve;

					curveNode.Tag = filledNode;
				}
			}
		}


		/// <summary>
		/// Groups are keyed by Code rather than Index; hidden groups and groups without a filled
		/// node are skipped, and the tooltip falls back to the group name.
		/// </summary>
		private void InitSetpointsGroupNode(TreeNode node, ConfigurationNode configurationNode)
		{
			foreach (CfgGroupParameters group in Archive.Cfg.ParametersGroups)
			{
				CfgFilledNode filledNode = configurationNode.CfgFilledNodes.Node(group.Code);

				if (group.Visible && filledNode != null)
				{
					TreeNode groupNode = node.Nodes.Add(group.Name);

					filledNode.Tag = group;

					groupNode.Tag = filledNode;

					groupNode.ToolTipText = string.IsNullOrEmpty(filledNode.ToolTip) ? group.Name : filledNode.ToolTip;

				}
			}
		}


		/// <summary>
		/// Same pattern as the curves: one child per input with a filled node at its Index, the
		/// input stored in the filled node's Tag.
		/// </summary>
		private void InitInputsNode(TreeNode inputsNode, ConfigurationNode configurationNode)
		{
			foreach (CfgInput input in Archive.Cfg.SubTables.Inputs.Items)
			{
				CfgFilledNode filledNode = configurationNode.CfgFilledNodes.Node(input.Index);

				if (filledNode != null)
				{
					TreeNode inputNode;

					inputNode = inputsNode.Nodes.Add(input.Name);

					filledNode.Tag = input;

					inputNode.Tag = filledNode;
				}
			}
		}

		/// <summary>
		/// Same as inputs, for the archive's outputs.
		/// </summary>
		private void InitOutputsNode(TreeNode outputsNode, ConfigurationNode configurationNode)
		{
			foreach (CfgOutput output in Archive.Cfg.SubTables.Outputs.Items)
			{
				CfgFilledNode filledNode = configurationNode.CfgFilledNodes.Node(output.Index);

				if (filledNode != null)
				{
					TreeNode outputNode;

					outputNode = outputsNode.Nodes.Add(output.Name);

					filledNode.Tag = output;

					outputNode.Tag = filledNode;
				}
			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// Initialization of treeview from configuration data
		/// </summary>
		private void InitNodeFromConfiguration(TreeNode treeNode, ConfigurationNode configurationNode)
		{
			// Dispatches on the tag that InitTreeNodes just set; only these four types get
			// generated children, and the others are left as they are.
			if (treeNode.Tag is ConfigurationNode)
			{
				switch (((ConfigurationNode)treeNode.Tag).Type)
				{
					case NodeType.Setpoints:
						InitSetpointsGroupNode(treeNode, configurationNode);
						break;

					case NodeType.UserCurves:
						InitUserCurvesNode(treeNode, configurationNode);
						break;

					case NodeType.Inputs:
						InitInputsNode(treeNode, configurationNode);
						break;

					case NodeType.Outputs:
						InitOutputsNode(treeNode, configurationNode);
						break;
				}
			}
		}

		/// <summary>
		/// Initialization of treeview from configuration data
		/// </summary>
		private void InitTreeNodes(TreeNodeCollection treeNodes, ConfigurationNodes configurationNodes)
		{
			foreach (ConfigurationNode node in configurationNodes)
			{
				// Nodes listing no sub-table codes are always shown. With Or a node shows if any
				// listed table exists, with And only if all do, and with any other operator never.
				// Example: codes A and B with only A present give true for Or and false for And.
				if (node.SubTablesCodes.Count > 0)
				{
					bool showNode;

					switch (node.SubTablesCodes.Operator)
					{
						case TableCodes.TablesOperator.Or:
							showNode = false;
							break;

						case TableCodes.TablesOperator.And:
							showNode = true;
							break;

						default:
							showNode = false;
							break;
					}

					foreach (TableCode code in node.SubTablesCodes)
					{
						switch (node.SubTablesCodes.Operator)
						{
							case TableCodes.TablesOperator.Or:
								showNode |= Archive.Cfg.SubTables.Table(code) != null;
								break;

							case TableCodes.TablesOperator.And:
								showNode &= Archive.Cfg.SubTables.Table(code) != null;
								break;

						}
					}

					if (!showNode)
					{
						// Skipping a node also drops all of its XML children.
						continue;
					}
				}


				TreeNode treeNode = treeNodes.Add(node.Text);

				treeNode.Tag = node;

				// Falls back to the node text when the XML gives no tooltip.
				treeNode.ToolTipText = string.IsNullOrEmpty(node.ToolTip) ? node.Text : node.ToolTip;

				// Generated children are added before the XML-defined children, so they come first
				// under the node.
				InitNodeFromConfiguration(treeNode, node);

				InitTreeNodes(treeNode.Nodes, node.Nodes);
			}
		}

		/// <summary>
		/// Set initial states of nodes
		/// </summary>
		private void InitNodesStates(ConfigurationNodes configurationNodes)
		{
			// Applies each XML node's initial state; other states leave the node as created. Nodes
			// filtered out of the tree are not found and are skipped, but their children are still
			// visited.
			foreach (ConfigurationNode node in configurationNodes)
			{
				TreeNode treeNode = FindNodeTag(node, configurationTreeView.Nodes);

				if (treeNode != null)
				{
					switch (node.InitialState)
					{
						case ConfigurationNode.NodeState.Collapsed:
							treeNode.Collapse();
							break;

						case ConfigurationNode.NodeState.Expanded:
							treeNode.Expand();
							break;
					}
				}

				InitNodesStates(node.Nodes);
			}
		}

		/// <summary>
		/// Initializes treeview and collapse/expand nodes according to configuration
		/// </summary>
		private void InitTree()
		{

			// Painting is suspended while the tree is cleared and refilled.
			configurationTreeView.BeginUpdate();
			try
			{
				// The tree is cleared even when it cannot be rebuilt, so a null Archive leaves it
				// empty. The early return still runs EndUpdate and skips the initial states.
				// AfterSelect is off as in UpdateTree, or Mono's neighbours would get views of the old
				// or of no archive.
				configurationTreeView.AfterSelect -= configurationTreeView_AfterSelect;
				configurationTreeView.Nodes.Clear();
				configurationTreeView.AfterSelect += configurationTreeView_AfterSelect;

				if (TreeXml == null || Archive == null)
				{
					return;
				}

				InitTreeNodes(configurationTreeView.Nodes, TreeXml.Nodes);
			}
			finally
			{
				configurationTreeView.EndUpdate();
			}

			InitNodesStates(TreeXml.Nodes);
		}

		#endregion

		#region public methods

		/// <summary>
		/// Creates a new instance of ConfigurationTree class
		/// </summary>
		public ConfigurationTree()
		{
			// Designer controls must exist before the tree is built; both XML files are read at
			// construction, before any archive is set.
			InitializeComponent();

			_treeXml = new ConfigurationTreeXml();
			TreeXml.LoadFromXml(NanoEditPaths.GetConfigurationTreeFile());


			_dimensionsConvert = new DimensionConvertXml();
			DimensionsConvert.LoadFromXml(NanoEditPaths.GetDimensionsConvertFile());
		}

		/// <summary>
		/// Sets user texts for localisation of NET Configuration Tree
		/// </summary>
		public void UpdateTexts(UserTextsXml userTexts)
		{
			// New texts are pushed to the caption and tree data, then the tree is rebuilt matching
			// nodes by tag only, so node text from the new texts does not break restoring
			// expansion and selection.
			panelCaption.UpdateTexts(userTexts);

			TreeXml.Nodes.UserTexts = userTexts;

			UpdateTree(TreeNodesSaver.SaveType.Tag);
		}

		/// <summary>
		/// Move selection to the node with given configuration node code
		/// </summary>
		public void SelectNode(NodeType type)
		{
			// If no node has this type, the else branch clears the selection.
			TreeNode node = FindNodeType(type, configurationTreeView.Nodes);

			if (node != null && configurationTreeView.SelectedNode == node)
			{
				//if already selected -> just raise event afterselect has done it 
				//for configuration tree
				configurationTreeView_AfterSelect(this, new TreeViewEventArgs(node));
			}
			else
			{
				configurationTreeView.SelectedNode = node;
			}

		}


		/// <summary>
		/// Save settings of editors
		/// </summary>
		public void SaveSettings()
		{
			// Only the curve editor has a setting stored here, its splitter distance.
			if (_selectedControl is NanoCurveEdit.NanoCurveEdit)
			{
				FenteVo.NanoEdit.Shared.Properties.Settings.Default.CurvesSplitterPosition = ((NanoCurveEdit.NanoCurveEdit)_selectedControl).SplitterDistance;
			}
		}
		#endregion

	}

	/// <summary>
	/// Carries the editor built for the new selection; Control may be null.
	/// </summary>
	public class ConfigurationTreeSelectionChangeArgs : EventArgs
	{
		public ConfigurationTreeSelectionChangeArgs(Control control)
		{
			_control = control;
		}

		private Control _control;

		public Control Control
		{
			get
			{
				return _control;
			}
		}
	}


	/// <summary>
	/// Carries the object that FindNodeTag looks for among tree node tags and their CfgFilledNode
	/// wrappers.
	/// </summary>
	public class ConfigurationTreeSelectNodeEventArgs : EventArgs
	{
		object _nodeTag;

		public ConfigurationTreeSelectNodeEventArgs(object nodeTag)
		{
			_nodeTag = nodeTag;
		}

		public object NodeTag
		{
			get
			{
				return _nodeTag;
			}
		}
	}



}
