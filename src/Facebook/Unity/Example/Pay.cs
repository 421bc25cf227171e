/*
 * Draws an example menu with a product text field and a button that starts a canvas Pay call for
 * the typed product, with the result sent to the shared result handler.
 */
using UnityEngine;



namespace Facebook.Unity.Example
{
    using Facebook.Unity;

    internal class Pay : MenuBase

    {

        private string payProduct = string.Empty;


        protected override void GetGui()

        {

            this.LabelAndTextField("Product: ", ref this.payProduct);


            if (this.Button("Call Pay"))

            {

                this.CallFBPay();

            }


            GUILayout.Space(10);

        }

        private void CallFBPay()
        {
            FacebookDelegate<IPayResult> callback = HandleResult;
            FB.Canvas.Pay(this.payProduct, "purchaseitem", 1, null, null, null, null, null, callback);

        }

    }
}
