/*
 * Chooses the LED collection that matches the controller type and application info, then fills it
 * from a state stream. It also publishes the communication objects that carry LED states: the ten
 * legacy per-LED objects, in the same order ILNTLEDCollection reads its bytes, and a single
 * combined object.
 */
using FenteVo.Cooperation;
using FenteVo.GlobalShared;

using System;
using System.IO;
using System.Linq;

using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;

namespace FenteVo.Controller.Entities
{
    public class LEDs
    {
        public static readonly CommunicationObject[] LegacyStatesCommunicationObjects =
        {
            CommunicationObject.ILNTGenRedState,
            CommunicationObject.ILNTGenGreenState,
            CommunicationObject.ILNTGCBRedState,
            CommunicationObject.ILNTGCBGreenState,
            CommunicationObject.ILNTMCBRedState,
            CommunicationObject.ILNTMCBGreenState,
            CommunicationObject.ILNTMainsRedState,
            CommunicationObject.ILNTMainsGreenState,
            CommunicationObject.ILNTBusGreenState,
            CommunicationObject.ILNTMCBFDBGreenState
        };

        public static readonly CommunicationObject StatesCommunicationObject = CommunicationObject.LEDState;

        /// <summary>
        /// Combines the legacy objects with StatesCommunicationObject, with the legacy objects
        /// first.
        /// </summary>
        public static readonly CommunicationObject[] AllStatesCommunicationObjects =
            LegacyStatesCommunicationObjects.Concat(StatesCommunicationObject).ToArray();

        private readonly ControllerType _controllerType;
        private readonly ApplicationInfo _applicationInfo;

        public LEDs(ControllerType controllerType, ApplicationInfo applicationInfo)
        {
            _controllerType = controllerType;
            _applicationInfo = applicationInfo;
        }

        public LEDCollection LEDCollection { get; private set; }

        /// <summary>
        /// Each call builds a new collection, so LED objects from an earlier call are dropped;
        /// ReadDefinition must come before ReadStates because every collection here decodes into
        /// LEDList. If creation throws, the previous LEDCollection stays; if ReadStates throws, the
        /// new, partly filled one is kept.
        /// </summary>
        public void Load(MemoryStream memoryStream)
        {
            LEDCollection = CreateLEDCollection();
            LEDCollection.ReadDefinition();
            LEDCollection.ReadStates(memoryStream);
        }

        private LEDCollection CreateLEDCollection()
        {
            // These application numbers select the US layout for IL, ILNT and IE2 controllers.
            Int32[] ilnt = { 7, 8, 10, 11 };

            switch (_controllerType)
            {
                case ControllerType.IL:
                case ControllerType.ILNT:
                case ControllerType.IE2:
                    if (ilnt.Any(a => a == _applicationInfo.Application))
                    {
                        return new ILNTUSLEDCollection();
                    }

                    return new ILNTLEDCollection();
                case ControllerType.IGS:
                    return new IGSNTLEDCollection();
                case ControllerType.InteliDrive:
                    // Only the Marine branch gets the marine layout; every other branch number
                    // uses IDLEDCollection.
                    if ((Int32) ApplicationBranch.Marine != _applicationInfo.Branch)
                    {
                        return new IDLEDCollection();
                    }

                    return new IDVPMarineLEDCollection();
                case ControllerType.InteliDriveMobile:
                    return new IDMobileLEDCollection();
                // InteliCompactNt controllers have no LED layout here and throw
                // NotSupportedException, while types not listed at all throw
                // ArgumentOutOfRangeException.
                case ControllerType.InteliCompactNt:
                    throw new NotSupportedException();
                // All of these types share the versioned IL3 format.
                case ControllerType.IGC:
                case ControllerType.I3Phast:
                case ControllerType.IM:
                case ControllerType.MRS8:
                case ControllerType.MainsMeter:
                case ControllerType.CHP:
                case ControllerType.LitePlus:
                case ControllerType.InteliPro:
                    return new IL3LEDCollection();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
