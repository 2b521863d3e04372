using System.Collections.Generic;

namespace FenteVo.WinSystem.COMPortDB
{
    public class SystemCOMPortStatusList : List<ISystemCOMPortDBItem>
    {
        /// <summary>
        /// Returns the item of the port number, or null when the database doesn't report it.
        /// </summary>
        public ISystemCOMPortDBItem GetSystemCOMPortDBItem(int portNumber)
        {
            return Find(item => item.COMPortNumber == portNumber);
        }
    }
}
