/*
 * Result of redeeming a code. The code is echoed back in both forms, but the product list is set
 * only on success and stays null after an error, so a handler must check before iterating.
 */
using System.Collections.Generic;

namespace Game.Network.HeroMasters {
    public class RedeemCodeServiceResponse : ServiceResponse {
        public RedeemCodeServiceResponse (string code, List<ShopParameters.Product> products)
            : base (IxvotraErrors.NoError) {
            this.Code = code;
            this.Products = products;
        }

        public RedeemCodeServiceResponse (string code, IxvotraErrors err)
            : base (err) {
            this.Code = code;
        }

        public string Code
        {
            get;
            private set;
        }

        public List<ShopParameters.Product> Products
        {
            get;
            private set;
        }
    }
}
