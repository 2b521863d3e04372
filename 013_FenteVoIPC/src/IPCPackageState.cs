/*
 * Holds a request together with the package built for it, so event arguments can refer back to
 * both.
 */
namespace FenteVo.IPC
{
    public class IPCPackageState
    {
        public IPCPackageState(IIPCRequest request, IIPCPackage requestPackage)
        {
            Request = request;
            Package = requestPackage;
        }

        public IIPCPackage Package { get; private set; }

        public IIPCRequest Request { get; private set; }
    }
}
