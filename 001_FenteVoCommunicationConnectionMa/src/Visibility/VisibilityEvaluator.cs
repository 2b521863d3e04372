/*
 * Evaluates the logical-state conditions of the configuration's visibility collection against data
 * read through Connection, and lists the communication objects those conditions read.
 * EvaluationFunction maps each operation type to a comparison whose left side comes from ItemIndex
 * and whose right side comes from Operand, as a constant, a second table index or a module
 * address. Parameter and value reads go through GetComObjectValue, which throws
 * VisibilityCantBeCalculatedException while an object has no data yet. The two collector methods
 * walk the same states, skip precalculatable ones as EvaluationFunction does, and pick the same
 * table indexes the evaluator reads. Configuration must be set before any call; Connection is
 * needed only for evaluation.
 */
using FenteVo.Cooperation.Collections;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.DataTypes;
using FenteVo.Controller.Entities;
using System.Collections.Generic;
using System.Linq;

namespace FenteVo.Communication.ConnectionManager.Visibility
{
    class VisibilityEvaluator
    {
        /// <summary>
        /// Supplies raw object bytes through ReadObjectIfExists and the periphery list; only the
        /// evaluation path uses it.
        /// </summary>
        public ControllerConnection Connection { get; set; }
        /// <summary>
        /// Provides the parameter and value description tables indexed by ItemIndex and Operand,
        /// plus the VisibilityCollection walked by both collectors.
        /// </summary>
        public IConfigurationTerminal Configuration { get; set; }
        /// <summary>
        /// A null result means no answer from this method: null state, precalculatable state,
        /// unknown operation type, or a missing periphery list. A read of an object with no data
        /// yet throws instead of returning null.
        /// </summary>
        public bool? EvaluationFunction(LogicalStateDescription state)
        {
            if(state == null)
                return null;
            // Precalculatable states are also skipped by both collectors, so their objects are
            // never requested.
            if(state.Precalculatable)
                return null;
            switch(state.InputOperationType)
            {
                case VisibilityInputOperation.ParameterIsEqual:
                    var parameterValueEquals = GetParameterValue(state.ItemIndex);
                    // IsString returns a nullable result; only true takes the IsStringContaining
                    // branch, so false or null falls through to the == comparison.
                    if (parameterValueEquals.IsString() == true)
                        return parameterValueEquals.IsStringContaining(GetConstantValue(state.Operand));
                    return parameterValueEquals == GetConstantValue(state.Operand);
                case VisibilityInputOperation.ParameterIsGreater:
                    return GetParameterValue(state.ItemIndex) > GetConstantValue(state.Operand);
                case VisibilityInputOperation.ParameterIsLower:
                    return GetParameterValue(state.ItemIndex) < GetConstantValue(state.Operand);

                case VisibilityInputOperation.BitmaskOfParameterIsSet:
                    // Operand acts as a mask here; the result is true when BitAnd with it yields
                    // anything other than 0.
                    return GetParameterValue(state.ItemIndex).BitAnd(GetConstantValue(state.Operand)) != 0u;
                case VisibilityInputOperation.BitOfParameterIsSet:
                    // Unlike the bitmask case, the constant operand is passed to GetBit instead of
                    // being combined with BitAnd.
                    return GetParameterValue(state.ItemIndex).GetBit(GetConstantValue(state.Operand));

                case VisibilityInputOperation.WildcardParameterIsLinked:
                    // True when the parameter is not an empty string.
                    return !GetParameterValue(state.ItemIndex).IsEmptyString();

                // In these three cases Operand is a second index into ParametersDescription, not a
                // constant.
                case VisibilityInputOperation.ParameterIsEqualToParameter:
                    return GetParameterValue(state.ItemIndex) == GetParameterValue(state.Operand);
                case VisibilityInputOperation.ParameterIsGreaterThanParameter:
                    return GetParameterValue(state.ItemIndex) > GetParameterValue(state.Operand);
                case VisibilityInputOperation.ParameterIsLowerThanParameter:
                    return GetParameterValue(state.ItemIndex) < GetParameterValue(state.Operand);

                // Operand indexes ValuesDescription, so a parameter is compared with a live value;
                // GetValuesInvolvedInVisibilityEvaluation collects that operand.
                case VisibilityInputOperation.ParameterIsEqualToValue:
                    return GetParameterValue(state.ItemIndex) == GetValueValue(state.Operand);
                case VisibilityInputOperation.ParameterIsGreaterThanValue:
                    return GetParameterValue(state.ItemIndex) > GetValueValue(state.Operand);
                case VisibilityInputOperation.ParameterIsLowerThanValue:
                    return GetParameterValue(state.ItemIndex) < GetValueValue(state.Operand);

                // Mirrors ParameterIsEqual, reading the left side from the value table instead of
                // the parameter table.
                case VisibilityInputOperation.ValueIsEqual:
                    var valueValueEquals = GetValueValue(state.ItemIndex);
                    if (valueValueEquals.IsString() == true)
                        return valueValueEquals.IsStringContaining(GetConstantValue(state.Operand));
                    return valueValueEquals == GetConstantValue(state.Operand);
                case VisibilityInputOperation.ValueIsGreater:
                    return GetValueValue(state.ItemIndex) > GetConstantValue(state.Operand);
                case VisibilityInputOperation.ValueIsLower:
                    return GetValueValue(state.ItemIndex) < GetConstantValue(state.Operand);

                case VisibilityInputOperation.BitmaskOfValueIsSet:
                    return GetValueValue(state.ItemIndex).BitAnd(GetConstantValue(state.Operand)) != 0u;
                case VisibilityInputOperation.BitOfValueIsSet:
                    return GetValueValue(state.ItemIndex).GetBit(GetConstantValue(state.Operand));

                case VisibilityInputOperation.ValueIsNotEmpty:
                    // The result is the negated empty-string test, as for WildcardParameterIsLinked.
                    return !GetValueValue(state.ItemIndex).IsEmptyString();

                // Both sides are read from ValuesDescription, by ItemIndex and by Operand.
                case VisibilityInputOperation.ValueIsEqualToValue:
                    return GetValueValue(state.ItemIndex) == GetValueValue(state.Operand);
                case VisibilityInputOperation.ValueIsGreaterThanValue:
                    return GetValueValue(state.ItemIndex) > GetValueValue(state.Operand);
                case VisibilityInputOperation.ValueIsLowerThanValue:
                    return GetValueValue(state.ItemIndex) < GetValueValue(state.Operand);

                // ItemIndex is matched against ModuleType and Operand against ModuleAddress; no
                // parameter or value is read, so neither collector lists anything for this case.
                case VisibilityInputOperation.SelectedModuleType:
                    var list = Connection.GetPeripheryList();
                    // A missing list gives null (undetermined) rather than false.
                    if(list == null)
                        return null;
                    return list.Any(periphery => periphery.ModuleType == state.ItemIndex && periphery.ModuleAddress == state.Operand);
                default:
                    return null;
            }
        }
        /// <summary>
        /// The HashSet drops duplicates when several states reference the same parameter. A null
        /// VisibilityCollection yields an empty set.
        /// </summary>
        public HashSet<CommunicationObject> GetParametersInvolvedInVisibilityEvaluation()
        {
            var output = new HashSet<CommunicationObject>();
            if(Configuration.VisibilityCollection == null)
                return output;
            // Flattens the logical states of every visibility description into one sequence.
            foreach (LogicalStateDescription state in Configuration.VisibilityCollection
                .SelectMany((VisibilityDescription v) => v.LogicalStates))
            {
                if(state.Precalculatable)
                    continue;
                switch(state.InputOperationType)
                {
                    case VisibilityInputOperation.ParameterIsEqual:
                    case VisibilityInputOperation.ParameterIsGreater:
                    case VisibilityInputOperation.ParameterIsLower:
                    case VisibilityInputOperation.BitmaskOfParameterIsSet:
                    case VisibilityInputOperation.BitOfParameterIsSet:
                    case VisibilityInputOperation.WildcardParameterIsLinked:
                    // For parameter-versus-value operations only the parameter side is added here;
                    // the value operand is added by GetValuesInvolvedInVisibilityEvaluation.
                    case VisibilityInputOperation.ParameterIsEqualToValue:
                    case VisibilityInputOperation.ParameterIsGreaterThanValue:
                    case VisibilityInputOperation.ParameterIsLowerThanValue:
                        output.Add(GetParameter(state.ItemIndex));
                        break;
                    // Both indexes point into the parameter table, matching the two
                    // GetParameterValue reads in EvaluationFunction.
                    case VisibilityInputOperation.ParameterIsEqualToParameter:
                    case VisibilityInputOperation.ParameterIsGreaterThanParameter:
                    case VisibilityInputOperation.ParameterIsLowerThanParameter:
                        output.Add(GetParameter(state.ItemIndex));
                        output.Add(GetParameter(state.Operand));
                        break;
                }
            }
            return output;
        }
        /// <summary>
        /// Counterpart of the parameter collector for the ValuesDescription table, with the same
        /// null-collection and precalculatable handling.
        /// </summary>
        public HashSet<CommunicationObject> GetValuesInvolvedInVisibilityEvaluation()
        {
            var output = new HashSet<CommunicationObject>();
            if(Configuration.VisibilityCollection == null)
                return output;
            foreach (LogicalStateDescription state in Configuration.VisibilityCollection
                .SelectMany((VisibilityDescription v) => v.LogicalStates))
            {
                if(state.Precalculatable)
                    continue;
                switch(state.InputOperationType)
                {
                    // In mixed operations the value sits on the Operand side, so Operand is the
                    // index added.
                    case VisibilityInputOperation.ParameterIsEqualToValue:
                    case VisibilityInputOperation.ParameterIsGreaterThanValue:
                    case VisibilityInputOperation.ParameterIsLowerThanValue:
                        output.Add(GetValue(state.Operand));
                        break;
                    case VisibilityInputOperation.ValueIsEqual:
                    case VisibilityInputOperation.ValueIsGreater:
                    case VisibilityInputOperation.ValueIsLower:
                    case VisibilityInputOperation.BitmaskOfValueIsSet:
                    case VisibilityInputOperation.BitOfValueIsSet:
                    case VisibilityInputOperation.ValueIsNotEmpty:
                        output.Add(GetValue(state.ItemIndex));
                        break;
                    // Both ItemIndex and Operand are value indexes in these cases.
                    case VisibilityInputOperation.ValueIsEqualToValue:
                    case VisibilityInputOperation.ValueIsGreaterThanValue:
                    case VisibilityInputOperation.ValueIsLowerThanValue:
                        output.Add(GetValue(state.ItemIndex));
                        output.Add(GetValue(state.Operand));
                        break;
                }
            }
            return output;
        }
        /// <summary>
        /// Uses the same index lookup as GetParameterValue, so the object collected is the one
        /// later read.
        /// </summary>
        private CommunicationObject GetParameter(int itemIndex)
        {
            return Configuration.ParametersDescription[itemIndex].Number;
        }
        private CommunicationObject GetValue(int itemIndex)
        {
            return Configuration.ValuesDescription[itemIndex].Number;
        }
        /// <summary>
        /// Relies on the implicit conversion from ushort to Value; no data type or decimal places
        /// are applied to the constant.
        /// </summary>
        private Value GetConstantValue(ushort operand)
        {
            return operand;
        }
        /// <summary>
        /// Builds the Value from the cached bytes using the description's data type identifier and
        /// decimal places.
        /// </summary>
        private Value GetComObjectValue(IComObjectDescription comObjDescription)
        {
            byte[] obj = Connection.ReadObjectIfExists(comObjDescription.ComObject.Number);
            // The exception is not caught in this class, so it leaves EvaluationFunction and
            // aborts the whole evaluation rather than producing null.
            if (obj == null)
                throw new VisibilityCantBeCalculatedException(); // some object not read yet
            return new Value(obj, comObjDescription.DataTypeIdentifier, comObjDescription.DecimalPlaces);
        }
        private Value GetValueValue(ushort itemIndex)
        {
            // An index outside the table throws from the indexer; no range check is done here.
            IValueDescription valueDescription = Configuration.ValuesDescription[itemIndex];
            return GetComObjectValue(valueDescription);
        }
        private Value GetParameterValue(ushort itemIndex)
        {
            IParameterDescription parameterDescription = Configuration.ParametersDescription[itemIndex];
            return GetComObjectValue(parameterDescription);
        }
    }
}
