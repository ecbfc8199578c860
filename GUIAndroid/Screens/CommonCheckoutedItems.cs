/*
 * Bundles the outcome of a checkout into one serializable object made only of public fields, with
 * no behaviour of its own.
 */
using System;
using System.Collections.Generic;
using Core.BL;
using HybridCart = Core.BL.HybridCart;
using Core.BL.Managers;
using fastJSON;
using static Core.BL.Managers.CartManager.CommonCheckoutCompletedEventArgs;

namespace GUIAndroid.Screens
{
    [Serializable]
    public class CommonCheckoutedItems
    {
        public CommonCart SuccessCart;
        public RequestInfo Request;
        /// <summary>
        /// Starts as an empty dictionary, so callers can add entries straight away without checking
        /// for null.
        /// </summary>
        public Dictionary<string, HybridCart.HybridCartItem> SingleItems = new Dictionary<string, HybridCart.HybridCartItem>();
        public CheckoutMode CheckoutMode;
        public double ComplexSum;
        public double ComplexOveralCoefficient;
        public string BetTypeName;
    }
}
