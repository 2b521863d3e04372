namespace FenteVo.Communication.Core.Contexts
{
    /// <summary>
    /// Per-operation settings passed into each IConnection call.
    /// </summary>
    public interface IContext
    {
        #region Properties

        /// <summary>
        /// The connection callbacks.
        /// </summary>
        ICallbacks Callbacks { get; }
        /// <summary>
        /// <c>True</c> when message retry should be allowed.
        /// </summary>
        bool IsMessageRetryAllowed { get; set; }

        #endregion
    }
}
