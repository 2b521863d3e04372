/*
 * Describes one supported-controller rule: a controller type, application type, branch and
 * version, each with a ValueValidationType saying how it is compared. The public constructor makes
 * a rule that uses EqualValue for all four. The serialization constructor and GetObjectData read
 * and write the same eight keys plus a layout version, and a stored version other than 1.0 yields
 * a rule with default values. Equals compares all eight values and GetHashCode uses three of them,
 * so equal rules always hash alike.
 */
using System;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// One supported-controller rule: each value with the way it is compared.
    /// </summary>
    [Serializable]
    public class SuppControllerId : ISerializable
    {
        /// <summary>
        /// Layout version written with each rule and required when reading it back.
        /// </summary>
        private static readonly Version CurrentItemVersion = new Version(1, 0);

        public byte ControllerType { get; set; }

        public int ApplicationType { get; set; }

        public int ApplicationBranch { get; set; }

        public Version ApplicationVersion { get; set; }

        public ValueValidationType ControllerTypeValidation { get; set; }

        public ValueValidationType ApplicationTypeValidation { get; set; }

        public ValueValidationType ApplicationBranchValidation { get; set; }

        public ValueValidationType ApplicationVersionValidation { get; set; }

        /// <summary>
        /// A new rule compares every value for equality.
        /// </summary>
        public SuppControllerId(byte controllerType, int applicationType, int applicationBranch, Version applicationVersion)
        {
            ControllerType = controllerType;
            ApplicationType = applicationType;
            ApplicationBranch = applicationBranch;
            ApplicationVersion = applicationVersion;
            ControllerTypeValidation = ValueValidationType.EqualValue;
            ApplicationTypeValidation = ValueValidationType.EqualValue;
            ApplicationBranchValidation = ValueValidationType.EqualValue;
            ApplicationVersionValidation = ValueValidationType.EqualValue;
        }

        public SuppControllerId(SerializationInfo info, StreamingContext context)
        {
            // On a mismatch every number stays 0, ApplicationVersion stays null and each
            // comparison takes the enum's zero value.
            if ((Version)info.GetValue(SuppControllerIdInfo.SuppIdVersion, typeof(Version)) == CurrentItemVersion)
            {
                ControllerType = info.GetByte(SuppControllerIdInfo.ControllerType);
                ApplicationType = info.GetInt32(SuppControllerIdInfo.ApplicationType);
                ApplicationBranch = info.GetInt32(SuppControllerIdInfo.ApplicationBranch);
                ApplicationVersion = (Version)info.GetValue(SuppControllerIdInfo.ApplicationVersion, typeof(Version));
                ControllerTypeValidation = (ValueValidationType)info.GetValue(SuppControllerIdInfo.ControllerTypeValidation, typeof(ValueValidationType));
                ApplicationTypeValidation = (ValueValidationType)info.GetValue(SuppControllerIdInfo.ApplicationTypeValidation, typeof(ValueValidationType));
                ApplicationBranchValidation = (ValueValidationType)info.GetValue(SuppControllerIdInfo.ApplicationBranchValidation, typeof(ValueValidationType));
                ApplicationVersionValidation = (ValueValidationType)info.GetValue(SuppControllerIdInfo.ApplicationVersionValidation, typeof(ValueValidationType));
            }
        }

        /// <summary>
        /// Rules with the same values and comparisons are equal, so a list holds a rule once.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as SuppControllerId;
            // The static Equals treats two null versions as equal and a null against a set version
            // as different; otherwise it compares the Version values.
            return other != null && ControllerType == other.ControllerType && ApplicationType == other.ApplicationType &&
                   ApplicationBranch == other.ApplicationBranch && Equals(ApplicationVersion, other.ApplicationVersion) &&
                   ControllerTypeValidation == other.ControllerTypeValidation &&
                   ApplicationTypeValidation == other.ApplicationTypeValidation &&
                   ApplicationBranchValidation == other.ApplicationBranchValidation &&
                   ApplicationVersionValidation == other.ApplicationVersionValidation;
        }

        public override int GetHashCode()
        {
            // XOR of the three integer fields; for example, 3, 5 and 6 give 3^5 = 6, then 6^6 = 0.
            // The fields are settable, so changing one of these three after adding the rule to a
            // hash-based set or dictionary leaves it under its old hash.
            return ControllerType ^ ApplicationType ^ ApplicationBranch;
        }

        /// <inheritdoc />
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(SuppControllerIdInfo.ControllerType, ControllerType);
            info.AddValue(SuppControllerIdInfo.ApplicationType, ApplicationType);
            info.AddValue(SuppControllerIdInfo.ApplicationBranch, ApplicationBranch);
            info.AddValue(SuppControllerIdInfo.ApplicationVersion, ApplicationVersion);
            info.AddValue(SuppControllerIdInfo.ControllerTypeValidation, ControllerTypeValidation);
            info.AddValue(SuppControllerIdInfo.ApplicationTypeValidation, ApplicationTypeValidation);
            info.AddValue(SuppControllerIdInfo.ApplicationBranchValidation, ApplicationBranchValidation);
            info.AddValue(SuppControllerIdInfo.ApplicationVersionValidation, ApplicationVersionValidation);
            // Keys are matched by name on reading, so their order here doesn't matter, but each
            // must match the key the constructor reads.
            info.AddValue(SuppControllerIdInfo.SuppIdVersion, CurrentItemVersion);
        }
    }
}
