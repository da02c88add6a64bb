/*
 * Creates the RdfProtocol plug-in from its assembly and type name, initializes it with empty
 * channel arguments, no multicast and no status callback, then delivers each file named on the
 * command line as one header-less notification body before flushing and closing.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using Microsoft.SqlServer.NotificationServices;

namespace Example
{
    // ディストリビュータの代わりに、配信プロトコルを名前で作成して呼び出す
    class Program
    {
        static void Main(string[] args)
        {
            IDeliveryProtocol p_Protocol = (IDeliveryProtocol)Activator.CreateInstance("CustomDeliveryProtocol", "CustomDeliveryProtocol.RdfProtocol").Unwrap();
            p_Protocol.Initialize(new StringDictionary(), false, null);
            // コマンドラインで指定された通知本文ごとに配信
            foreach (string p_BodyPath in args)
            {
                p_Protocol.DeliverNotification(new NotificationHeaders[0], File.ReadAllText(p_BodyPath));
            }
            p_Protocol.Flush();
            p_Protocol.Close();
        }
    }
}
