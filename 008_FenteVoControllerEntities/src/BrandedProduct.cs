using System;
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Entities
{
    public class BrandedProduct
    {
        /// <summary>
        /// A null payload means the branded data is absent and is read as a FenteVo product;
        /// otherwise exactly one byte of 0 or 1 is accepted.
        /// </summary>
        public BrandedProduct(byte[] brandedData)
        {
            if (brandedData == null)
            {
                FenteVoProduct = true;
                return;
            }
            if (brandedData.Length != 1 || brandedData[0] > 1)
            {
                throw new ArgumentException("Invalid branded data");
            }
            FenteVoProduct = brandedData[0] == 0;
        }
       
        public bool FenteVoProduct { get; }
    }
}
