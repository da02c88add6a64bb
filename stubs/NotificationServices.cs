// Stand-in for the host's assembly Microsoft.SqlServer.NotificationServices, which no registry
// serves: only the types that RdfProtocol uses, so that the plug-in builds and runs without the host.
using System.Collections.Specialized;

namespace Microsoft.SqlServer.NotificationServices
{
    // 配信プロトコル（ディストリビュータが名前で作成して呼び出す）
    public interface IDeliveryProtocol
    {
        void Initialize(StringDictionary channelArgs, bool multicast, NotificationStatusCallback notificationStatusCallback);
        void DeliverNotification(NotificationHeaders[] headersList, string body);
        void Flush();
        void Close();
    }

    // 通知ヘッダ
    public class NotificationHeaders
    {
    }

    // 配信状態の通知先
    public delegate void NotificationStatusCallback();
}
