/*
 * Gives a context whose Callbacks is its own ClientList, so callbacks raised on it reach the
 * clients in that list.
 */
using FenteVo.Communication.Core.Contexts;

namespace FenteVo.Communication.ConnectionManager
{
    public class ClientsContext : BaseContext
    {
        public ClientList ClientList { get; }

        public ClientsContext()
        {
            ClientList = new ClientList();
            Callbacks = ClientList;
        }
    }
}
