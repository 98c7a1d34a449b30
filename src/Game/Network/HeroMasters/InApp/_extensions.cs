/*
 * Lets UnityStore.Init register products by calling builder.Add, which forwards to AddProduct.
 */
using UnityEngine.Purchasing;

namespace Game.Network.HeroMasters.InApp
{
    public static class _extensions
    {
        public static void Add(this ConfigurationBuilder cb, string code, ProductType t)
        {
            cb.AddProduct(code, t);
        }
    }
}
