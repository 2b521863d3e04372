using System;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Specifies the direction that text flows.
    /// </summary>
    [Serializable]
    public enum TextFlowDirection
    {
        /// <summary>
        /// RightToLeft is the default value, since it is the first member with value zero.
        /// </summary>
        RightToLeft,
        LeftToRight
    }
}
