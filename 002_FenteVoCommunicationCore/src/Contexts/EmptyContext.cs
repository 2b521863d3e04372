namespace FenteVo.Communication.Core.Contexts
{
    /// <summary>
    /// Context of work that no client asked for (e.g. a reconnect): its callbacks go nowhere.
    /// </summary>
    public class EmptyContext : BaseContext
    {
        public EmptyContext()
        {
            Callbacks = new ProxyCallbacks(null);
        }
    }
}
