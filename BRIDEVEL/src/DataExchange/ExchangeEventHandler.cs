/*
 * Declares the handler signature for exchange events, receiving the sender and an
 * ExchangeEventArgs.
 */
using System;
using System.Runtime.InteropServices;
namespace DataExchange
{
    #region DataExchange 委托

    [ComVisible(true)]
    [Serializable]
    public delegate void ExchangeEventHandler(object sender, ExchangeEventArgs e);

    #endregion
}
