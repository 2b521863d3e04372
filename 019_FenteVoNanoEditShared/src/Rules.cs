/*
 * Loads rule definitions from an XML file into a list of typed rules, each holding typed
 * conditions, and checks which of those conditions currently hold for a loaded archive.
 * Rules.LoadFromFile parses the document and walks the root's "rule" children. Rule.CreateRule
 * picks a subclass from the type attribute, and that rule's LoadFromXml walks its "condition"
 * children through RuleCondition.CreateCondition. Missing or unparsable attributes fall back to
 * default values instead of failing the load. RulesAnalyser then selects rules by logical input
 * code and action, and keeps the conditions whose ECU and branch checks pass against the archive
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared
{
	/// <summary>
	/// Element names are compared to XmlNode.Name with ordinal, case-sensitive equality.
	/// </summary>
	internal static class RulesTags
	{
		public static string Rule = "rule";
		public static string Condition = "condition";
	}
	
	/// <summary>
	/// When an attribute is absent, the Attributes indexer returns null and reading Value throws;
	/// every reader below catches this and substitutes a default.
	/// </summary>
	internal static class RulesAttributes
	{
		public static string Type = "type";
		public static string TextCode = "textcode";
		public static string Code = "code";
		public static string Action = "action";
		public static string EcuCode = "ecucode";
		public static string EcuValueIndex = "ecuvalueindex";
		public static string Branch = "br";
	}
	public abstract class Rule
	{
		public enum RuleType
		{
			Unknown,
			LogicalInput
		}
		
		public enum RuleAction
		{
			None,
			Unconfigure
		}
		
		public RuleType Type { get; private set; }

		public RuleAction Action { get; private set; }

		public List<RuleCondition> Conditions { get; private set; }

		public Rules Parent { get; private set; }

		public Rule(Rules parent)
		{
			this.Parent = parent;
			this.Conditions = new List<RuleCondition>();
		}

		/// <summary>
		/// Enum.IsDefined with a string matches declared names only, case-sensitively, so
		/// "LogicalInput" parses, while "logicalinput", "1" or a missing attribute all give
		/// Unknown.
		/// </summary>
		private static RuleType GetRuleType(XmlNode node)
		{
			RuleType ruleType;
			try
			{
				string typeStr = node.Attributes[RulesAttributes.Type].Value;
				if(Enum.IsDefined(typeof(RuleType), typeStr))
				{
					ruleType = (RuleType)Enum.Parse(typeof(RuleType), typeStr);
				}
				else
				{
					ruleType = RuleType.Unknown;
				}
			}
			catch
			{
				ruleType = RuleType.Unknown;
			}
			
			return ruleType;

		}

		/// <summary>
		/// Only LogicalInput produces a rule; Unknown yields null, which Rules.LoadFromXml skips.
		/// The subclass is built first so that its overridden LoadFromXml runs.
		/// </summary>
		public static Rule CreateRule(Rules parent, XmlNode node)
		{
			RuleType type = GetRuleType(node);
			Rule rule;

			// *** ALWAYS ADD HERE NEW RULE TYPES ***
			if (type == RuleType.LogicalInput)
			{
				rule = new LogicalInputRule(parent);
			}
			else
			{
				rule = null;
			}

			if (rule != null)
			{
				rule.LoadFromXml(node);
			}

			return rule;
		}

		/// <summary>
		/// Type is read again here so that the private setter is filled. For Action, Enum.Parse
		/// also accepts numeric text, and a missing or unparsable action becomes None.
		/// </summary>
		public virtual void LoadFromXml(XmlNode node)
		{
			Type = GetRuleType(node);

			try
			{
				Action = (RuleAction)Enum.Parse(typeof(RuleAction), node.Attributes[RulesAttributes.Action].Value);
			}
			catch
			{
				Action = RuleAction.None;
			}

			// The parameter is reused as a cursor over direct children only. Non-element nodes and
			// conditions of unknown type are skipped, so Conditions may end up empty.
			node = node.FirstChild;
			while (node != null)
			{
				if (node.NodeType == XmlNodeType.Element && node.Name == RulesTags.Condition)
				{
					RuleCondition cond = RuleCondition.CreateCondition(this, node);
					if (cond != null)
					{
						this.Conditions.Add(cond);
					}
				}

				node = node.NextSibling;
			}
		}
	}

	public class LogicalInputRule : Rule
	{
		public LogicalInputRule(Rules parent) : base(parent) { }

		public CfgLogicalInput.LogicalIoCode LogicalInputCode { get; private set; }

		public override void LoadFromXml(XmlNode node)
		{
			base.LoadFromXml(node);

			// The base load runs first, so the type, action and conditions are set even when the
			// code attribute is bad. A missing or unparsable code leaves the enum's zero value,
			// which GetLogicalInputRules can still match.
			try
			{
				LogicalInputCode = (CfgLogicalInput.LogicalIoCode)Enum.Parse(typeof(CfgLogicalInput.LogicalIoCode), node.Attributes[RulesAttributes.Code].Value);
			}
			catch
			{
				LogicalInputCode = 0;
			}
		}
	}

	public abstract class RuleCondition
	{
		public enum RuleConditionType
		{
			Unknown,
			EcuValueExists
		}
		
		public RuleConditionType ConditionType { get; private set; }

		public int Branch { get; private set; }

		public Rule Parent { get; private set; }

		public string TextCode { get; private set; }

		public RuleCondition(Rule parent)
		{
			this.Parent = parent;
		}

		private static RuleConditionType GetRuleConditionType(XmlNode node)
		{
			RuleConditionType ruleConditionType;
			try
			{
				string typeStr = node.Attributes[RulesAttributes.Type].Value;
				if(Enum.IsDefined(typeof(RuleConditionType), typeStr))
				{
					ruleConditionType = (RuleConditionType)Enum.Parse(typeof(RuleConditionType), typeStr);
				}
				else
				{
					ruleConditionType = RuleConditionType.Unknown;
				}
			}
			catch
			{
				ruleConditionType = RuleConditionType.Unknown;
			}

			return ruleConditionType;

		}

		public static RuleCondition CreateCondition(Rule parent, XmlNode node)
		{
			RuleConditionType type = GetRuleConditionType(node);
			RuleCondition condition;

			if (type == RuleConditionType.EcuValueExists)
			{
				condition = new EcuValueExistsCondition(parent);
			}
			else
			{
				condition = null;
			}

			if (condition != null)
			{
				condition.LoadFromXml(node);
			}

			return condition;
		}

		/// <summary>
		/// Branch is parsed as a 16-bit integer, so "2" gives 2. Missing, non-numeric or
		/// out-of-range text gives -1, which IsConditionActive treats as matching any branch.
		/// </summary>
		public virtual void LoadFromXml(XmlNode node)
		{
			ConditionType = GetRuleConditionType(node);

			try
			{
				Branch = XmlConvert.ToInt16(node.Attributes[RulesAttributes.Branch].Value);
			}
			catch
			{
				Branch = -1;
			}

			try
			{
				TextCode = node.Attributes[RulesAttributes.TextCode].Value;
			}
			catch
			{
				TextCode = string.Empty;
			}
		}
	}

	public class EcuValueExistsCondition : RuleCondition
	{
		public EcuValueExistsCondition(Rule parent) : base(parent) { }

		public int EcuCode { get; private set; }

		public CfgJ1939Value.IndexKind EcuValueIndex { get; private set; }

		/// <summary>
		/// EcuCode falls back to -1, which IsEcuValueExistConditionActive treats as matching any
		/// engine code.
		/// </summary>
		public override void LoadFromXml(XmlNode node)
		{
			base.LoadFromXml(node);

			try
			{
				EcuValueIndex = (CfgJ1939Value.IndexKind)Enum.Parse(typeof(CfgJ1939Value.IndexKind), node.Attributes[RulesAttributes.EcuValueIndex].Value);
			}
			catch
			{
				EcuValueIndex = (CfgJ1939Value.IndexKind)255;
			}
			try
			{
				EcuCode = XmlConvert.ToInt16(node.Attributes[RulesAttributes.EcuCode].Value);
			}
			catch
			{
				EcuCode = -1;
			}
		}
	}

	public class Rules : List<Rule>
	{
		/// <summary>
		/// Clear runs before the walk, so each load replaces the earlier rules instead of appending
		/// to them.
		/// </summary>
		private void LoadFromXml(XmlNode node)
		{
			this.Clear();

			node = node.FirstChild;
			while (node != null)
			{

				if (node.NodeType == XmlNodeType.Element && node.Name == RulesTags.Rule)
				{
					Rule rule = Rule.CreateRule(this, node);
					if (rule != null)
					{
						this.Add(rule);
					}
				}

				node = node.NextSibling;
			}
		}

		/// <summary>
		/// A missing file returns silently and leaves the current rules untouched. XmlResolver is
		/// set to null so that external resources referenced by the file are not fetched. A parse
		/// failure inside doc.Load happens before Clear, so the earlier rules survive; the error is
		/// reported in a message box and not rethrown.
		/// </summary>
		public void LoadFromFile(string fileName)
		{
			if (!File.Exists(fileName))
			{
				return;
			}

			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(fileName);
				this.LoadFromXml(doc.DocumentElement);
			}
			catch (Exception e)
			{
				MessageBox.Show(string.Format("File {0} isn't valid.\r\n{1}", fileName, e.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public Rules() : base() { }
	}

	public class RulesAnalyser
	{
		public RulesAnalyser(Rules rules, InteliNanoArchive archive)
		{
			Rules = rules;
			Archive = archive;
		}

		/// <summary>
		/// Both the action and the logical code must match. For example, if one rule for an input
		/// has Unconfigure and another has None, asking for Unconfigure examines only the first
		/// rule's conditions.
		/// </summary>
		public List<RuleCondition> GetActiveLogicalInputConditions(Rule.RuleAction action, CfgLogicalInput logicalInput)
		{
			List<RuleCondition> conditions = new List<RuleCondition>();

			foreach (LogicalInputRule rule in GetLogicalInputRules(logicalInput))
			{
				if (rule.Action == action)
				{
					foreach (RuleCondition cond in rule.Conditions)
					{
						if (IsConditionActive(cond))
						{
							conditions.Add(cond);
						}
					}
				}
			}

			return conditions;
		}

		private List<LogicalInputRule> GetLogicalInputRules(CfgLogicalInput logicalInput)
		{
            List<LogicalInputRule> logInputRules = new List<LogicalInputRule>();

			foreach (Rule rule in this.Rules)
			{
				if (rule is LogicalInputRule)
				{
					LogicalInputRule logInputRule = (LogicalInputRule)rule;
					if (logInputRule.LogicalInputCode == logicalInput.LogicalCode)
					{
						logInputRules.Add(logInputRule);
					}
				}
			}
			return logInputRules;
		}

		public Rules Rules { get; private set; }

		public InteliNanoArchive Archive { get; set; }

		/// <summary>
		/// A condition is active only if its type check and its branch check both pass. Unknown
		/// condition types stay false. With ApplicationBranch 2, a condition whose Branch is 2 or
		/// -1 passes, and one whose Branch is 3 fails even when its ECU check succeeds.
		/// </summary>
		private bool IsConditionActive(RuleCondition condition)
		{
			bool result = false;
			bool branch = false;

			if (condition != null && Archive != null)
			{
				switch (condition.ConditionType)
				{
					case RuleCondition.RuleConditionType.EcuValueExists:
						result = IsEcuValueExistConditionActive((EcuValueExistsCondition)condition);
						break;
				}

				if (Archive.Cfg.Header.ApplicationBranch == condition.Branch || condition.Branch == -1)
				{
					branch = true;
				}
			}

			return result && branch;
		}

		private bool IsEcuValueExistConditionActive(EcuValueExistsCondition ecuCondition)
		{
			bool result = false;

			// The ECU must be present and marked configured. Its EngineCode must equal the
			// condition's EcuCode, or the EcuCode must be -1. The result is true when any J1939
			// value carries the condition's index.
			if (ecuCondition != null && Archive != null && Archive.Cfg.SubTables.ConfiguredEcu != null && Archive.Cfg.SubTables.ConfiguredEcu.Configured)
			{
				if (Archive.Cfg.SubTables.ConfiguredEcu.EngineCode == ecuCondition.EcuCode || ecuCondition.EcuCode == -1)
				{
					foreach (CfgJ1939Value ecuValue in Archive.Cfg.SubTables.J1939Values.Items)
					{
						if (ecuValue.ValueIndex == ecuCondition.EcuValueIndex)
						{
							result = true;
						}
					}
				}
			}

			return result;
		}
	}
}
