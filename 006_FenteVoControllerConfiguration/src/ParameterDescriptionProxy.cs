using System.Collections.Generic;
using FenteVo.Controller.Common;

namespace FenteVo.Controller.Configuration
{
    //---------------------------------------------------------------------------
    internal class ParameterDescriptionProxy : ComObjectDescriptionProxy, IParameterDescription, ISubstitutableParameterDescription, ISubstitutionOfParameterDescription, IForceValueTargetDescription
    {
        //---------------------------------------------------------------------------
        public ParameterDescriptionProxy(GetRealComObjectDelegate getRealComObjectDelegate, int comObjectIndex) : base(getRealComObjectDelegate, comObjectIndex)
        {
        }

        //---------------------------------------------------------------------------
        public int AccessLevel => Parameter.AccessLevel;

        //---------------------------------------------------------------------------
        public int SelectedLatch => Parameter.SelectedLatch;

        //---------------------------------------------------------------------------
        public bool IsSubstituted => Parameter.IsSubstituted;

        //---------------------------------------------------------------------------
        public int? SubstSwitchNumber => Parameter.SubstSwitchNumber;

        //---------------------------------------------------------------------------
        public IList<IParameterDescription> SubstSourceParametersDescription => Parameter.SubstSourceParametersDescription;

        //---------------------------------------------------------------------------
        public bool IsSubstitution => Parameter.IsSubstitution;

        //---------------------------------------------------------------------------
        public HashSet<IParameterDescription> SubstitutedParametersDescription => Parameter.SubstitutedParametersDescription;

        //---------------------------------------------------------------------------
        public ParameterCategory Category => Parameter.Category;

        //---------------------------------------------------------------------------
        public bool IsRestored => Parameter.IsRestored;

        //---------------------------------------------------------------------------
        public bool IsSynchronized => Parameter.IsSynchronized;

        //---------------------------------------------------------------------------
        public bool? IsAdvanced => Parameter.IsAdvanced;

        //---------------------------------------------------------------------------
        public byte[] DefaultValue => Parameter.DefaultValue;

        //---------------------------------------------------------------------------
        public IList<IForceValueItemDescription> ForceValueItemsDescription => Parameter.ForceValueItemsDescription;

        //---------------------------------------------------------------------------
        private IParameterDescription Parameter => (IParameterDescription)ComObject;
    }
}
