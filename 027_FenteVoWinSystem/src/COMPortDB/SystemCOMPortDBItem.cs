/*
 * Holds one COM port database entry. The constructor sets the port number and the state, and the
 * setters are private, so code outside the class cannot change either value afterward.
 */
namespace FenteVo.WinSystem.COMPortDB
{
    public class SystemCOMPortDBItem : ISystemCOMPortDBItem
    {
        #region ISystemCOMPortDBItem Members

        public SystemCOMPortDBItem(int comPortNumber, SystemCOMPortDBItemState comPortState)
        {
            COMPortNumber = comPortNumber;
            COMPortState = comPortState;
        }

        public int COMPortNumber { get; private set; }

        public SystemCOMPortDBItemState COMPortState { get; private set; }

        #endregion
    }
}
