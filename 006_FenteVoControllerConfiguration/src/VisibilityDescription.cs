using System.Collections.Generic;
using System.Linq;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// One visibility table (IL-3): logical states over setpoints and values, conditions over those
    /// states, and the conditions assigned to logical outputs and inputs.
    /// </summary>
    public class VisibilityDescription
    {
        public VisibilityDescription(ConfigurationTableTerminal parent)
        {
            Parent = parent;
        }

        public ConfigurationTableTerminal Parent { get; }
        public LogicalStateDescriptionCollection LogicalStates { get; set; }
        public ConditionInputDescriptionCollection ConditionInputs { get; set; }
        public ConditionDescriptionCollection Conditions { get; set; }
        public ConditionAssignmentDescriptionCollection LogicalIoConditionAssignment { get; set; }
        public byte[] OriginalMaskHeap { get; set; }
        public int FirstLboIndex { get; set; }
        public int FirstLaiIndex { get; set; }
        public int OriginalFirstGroupBItemIndex { get; set; }
        public int OriginalFirstGroupCItemIndex { get; set; }
        public int OriginalFirstGroupDItemIndex { get; set; }
        public int OriginalFirstTypeIIItemIndex { get; set; }
        public int OriginalFirstTypeIIIItemIndex { get; set; }
        public int OriginalFirstTypeIVItemIndex { get; set; }
    }

    public class VisibilityDescriptionCollection : DescriptionCollection<VisibilityDescription>
    {
        public VisibilityDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }
    }

    /// <summary>
    /// A test of a setpoint or value (first and second operand indexes) that the program evaluates.
    /// </summary>
    public class LogicalStateDescription
    {
        private readonly VisibilityEvaluationDelegate _evaluationDelegate;

        public LogicalStateDescription(int firstIndex, int secondIndex, VisibilityEvaluationDelegate evaluationDelegate)
        {
            FirstIndex = firstIndex;
            SecondIndex = secondIndex;
            _evaluationDelegate = evaluationDelegate;
        }

        public int FirstIndex { get; }
        public int SecondIndex { get; }

        /// <summary>
        /// The tested setpoint or value (index in its description list), or the module type.
        /// </summary>
        public ushort ItemIndex => (ushort)FirstIndex;

        /// <summary>
        /// The constant, the second setpoint or value (index), or the module address.
        /// </summary>
        public ushort Operand => (ushort)SecondIndex;

        public VisibilityInputOperation InputOperationType { get; private set; }

        /// <summary>
        /// True for the operations that the configuration alone decides, whose result the table holds
        /// (<see cref="ConditionInputDescription.OriginalResultValue"/>).
        /// </summary>
        public bool Precalculatable =>
            InputOperationType == VisibilityInputOperation.AlwaysFalse
            || (InputOperationType >= VisibilityInputOperation.CfgParamEqualTo && InputOperationType <= VisibilityInputOperation.CfgParamLessThan)
            || (InputOperationType >= VisibilityInputOperation.LbiIsConfigured && InputOperationType != VisibilityInputOperation.ModuleIsConnected);

        public void SetInputOperationType(ConfigurationTableTerminal configuration, VisibilityInputOperation inputOperation)
        {
            InputOperationType = inputOperation;
        }

        /// <summary>
        /// Null when no evaluation is given or the state cannot be evaluated yet.
        /// </summary>
        public bool? Evaluate() => _evaluationDelegate?.Invoke(this);
    }

    public class LogicalStateDescriptionCollection : DescriptionCollection<LogicalStateDescription>
    {
        public LogicalStateDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }
    }

    public class ConditionInputDescription
    {
        public LogicalStateDescription LogicalState { get; set; }
        public bool OriginalResultValue { get; set; }

        /// <summary>
        /// The state's evaluation, or the result the table holds when it is not evaluated.
        /// </summary>
        public bool Result => LogicalState?.Evaluate() ?? OriginalResultValue;
    }

    public class ConditionInputDescriptionCollection : DescriptionCollection<ConditionInputDescription>
    {
        public ConditionInputDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }
    }

    /// <summary>
    /// A condition over its inputs: each item is a mask of the inputs that count and the results they need (edges).
    /// </summary>
    public class ConditionDescription
    {
        public List<ConditionInputDescription> ConditionInputs { get; set; }
        public List<byte[]> Masks { get; set; }
        public List<byte[]> Edges { get; set; }

        /// <summary>
        /// One bit an input.
        /// </summary>
        public int MaskLengthInBytes => (ConditionInputs.Count + 7) / 8;

        public bool Precalculatable { get; set; }

        /// <summary>
        /// True when the inputs match an item: each input that its mask selects has the result its edge bit gives.
        /// </summary>
        public bool Evaluate()
        {
            var results = ConditionInputs.Select(input => input.Result).ToList();
            return Masks.Where((mask, item) => Enumerable.Range(0, results.Count)
                .Where(input => (mask[input / 8] & (1 << (input % 8))) != 0)
                .All(input => results[input] == ((Edges[item][input / 8] & (1 << (input % 8))) != 0))).Any();
        }
    }

    public class ConditionDescriptionCollection : DescriptionCollection<ConditionDescription>
    {
        public ConditionDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }
    }

    /// <summary>
    /// Stands for a condition of the configuration's visibility table, found by its index.
    /// </summary>
    public class ConditionDescriptionProxy
    {
        private readonly ConfigurationTableTerminal _configuration;

        public ConditionDescriptionProxy(ConfigurationTableTerminal configuration, int conditionIndex)
        {
            _configuration = configuration;
            ConditionIndex = conditionIndex;
        }

        public int ConditionIndex { get; }

        public ConditionDescription Condition
        {
            get
            {
                var conditions = _configuration?.VisibilityCollection?.FirstOrDefault()?.Conditions;
                return conditions != null && ConditionIndex < conditions.Count ? conditions[ConditionIndex] : null;
            }
        }
    }

    public class ConditionAssignmentDescription
    {
        public ConditionDescription Condition { get; set; }
    }

    public class ConditionAssignmentDescriptionCollection : DescriptionCollection<ConditionAssignmentDescription>
    {
        public ConditionAssignmentDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }
    }
}
