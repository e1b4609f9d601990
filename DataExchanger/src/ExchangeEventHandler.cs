using System;

namespace DataExchanger
{
    /// <summary>
    /// 表示方法将处理数据交流事件。
    /// </summary>
    /// <remarks>在您创建此事件处理程序时，您需要指定处理事件的方法。若要将事件配置为调用该方法，请将该事件处理程序的实例添加到该事件中。事件处理程序调用时，它将调用您添加到此事件处理程序中的方法。</remarks>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    public delegate void ExchangeEventHandler(Object sender, ExchangeEventArgs e);
}
