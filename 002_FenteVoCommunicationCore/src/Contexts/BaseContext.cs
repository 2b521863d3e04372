namespace FenteVo.Communication.Core.Contexts
{
    /// <summary>
    /// Base of the contexts: subclasses set the callbacks that the connection reports to.
    /// </summary>
    public abstract class BaseContext : IContext
    {
        public ICallbacks Callbacks { get; protected set; }

        public bool IsMessageRetryAllowed { get; set; }
    }
}
