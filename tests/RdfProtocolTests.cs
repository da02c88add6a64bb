/*
 * Runs RdfProtocol as the host would: each test gets an instance created by name and initialized
 * with empty arguments, after the rdf.xml fixture is copied into place and a temporary directory
 * becomes current. Tests reload the feed with XmlDocument to check item order and text, or that a
 * failed delivery leaves it unchanged.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using Microsoft.SqlServer.NotificationServices;
using Xunit;

namespace CustomDeliveryProtocol.Tests
{
    // 一時作業ディレクトリにRDFを置き、ホストと同じく名前で作成したプロトコルへ配信する
    public class RdfProtocolTests : IDisposable
    {
        /// <summary>
        /// Rooted, so Path.Combine in the constructor returns it unchanged and the fixture is
        /// copied to this absolute path, where the tests also read it.
        /// </summary>
        private const string RDF_FILE_PATH = @"C:\Inetpub\wwwroot\rdf.xml";
        /// <summary>
        /// Captured before the constructor changes directory so Dispose can restore it; xUnit makes
        /// a new instance, and so a new temporary directory, per test.
        /// </summary>
        private readonly string m_StartDirectory = Directory.GetCurrentDirectory();
        private readonly string m_WorkDirectory = Directory.CreateTempSubdirectory().FullName;
        private readonly IDeliveryProtocol m_Protocol;

        public RdfProtocolTests()
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "rdf.xml"), Path.Combine(m_WorkDirectory, RDF_FILE_PATH));
            Directory.SetCurrentDirectory(m_WorkDirectory);
            m_Protocol = (IDeliveryProtocol)Activator.CreateInstance("CustomDeliveryProtocol", "CustomDeliveryProtocol.RdfProtocol").Unwrap();
            m_Protocol.Initialize(new StringDictionary(), false, null);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(m_StartDirectory);
            Directory.Delete(m_WorkDirectory, true);
        }

        /// <summary>
        /// Values are concatenated unescaped, so they must hold no markup characters; fields is
        /// inserted verbatim as the remaining children.
        /// </summary>
        private static string Body(string userName, string reportDate, string fields)
        {
            return "<notifications><notification><UserName>" + userName + "</UserName><ReportDate>" + reportDate
                + "</ReportDate>" + fields + "</notification></notifications>";
        }

        [Fact]
        public void DeliveredReportsComeNewestFirst()
        {
            m_Protocol.DeliverNotification(new NotificationHeaders[0], Body("鈴木", "2026-12-01",
                "<ProjectName>受注管理</ProjectName><WorkTime>3</WorkTime><Description>画面設計</Description>"));
            m_Protocol.DeliverNotification(new NotificationHeaders[0], Body("佐藤", "2026-12-02",
                "<ProjectName>在庫管理</ProjectName><WorkTime>5</WorkTime><Description>結合試験</Description>"));
            m_Protocol.Flush();
            m_Protocol.Close();

            XmlDocument p_Feed = new XmlDocument();
            p_Feed.Load(RDF_FILE_PATH);
            XmlNamespaceManager p_NsMgr = new XmlNamespaceManager(p_Feed.NameTable);
            p_NsMgr.AddNamespace("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
            p_NsMgr.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
            p_NsMgr.AddNamespace("rss", "http://purl.org/rss/1.0/");
            XmlNodeList p_Lis = p_Feed.SelectNodes("/rdf:RDF/rss:channel/rss:items/rdf:Seq/rdf:li", p_NsMgr);
            XmlNodeList p_Items = p_Feed.SelectNodes("/rdf:RDF/rss:item", p_NsMgr);
            Assert.Equal(2, p_Lis.Count);
            Assert.Equal(2, p_Items.Count);
            for (int i = 0; i < 2; i++)
            {
                // Each sequence entry must name the item at the same index through both its link
                // and rdf:about, so both orders agree.
                Assert.Equal(p_Items[i].SelectSingleNode("rss:link", p_NsMgr).InnerText, p_Lis[i].Attributes["rdf:resource"].Value);
                Assert.Equal(p_Items[i].Attributes["rdf:about"].Value, p_Lis[i].Attributes["rdf:resource"].Value);
            }

            XmlNode p_Newest = p_Items[0];
            // The later delivery comes first, as the root's second child node.
            Assert.Same(p_Newest, p_Feed.DocumentElement.ChildNodes[1]);
            Assert.Equal("ユーザ = 佐藤報告(2026-12-02)", p_Newest.SelectSingleNode("rss:title", p_NsMgr).InnerText);
            // Work time and description are joined by CRLF, with no space after the second equals
            // sign.
            Assert.Equal("作業時間 = 5\r\n作業内容 =結合試験", p_Newest.SelectSingleNode("rss:description", p_NsMgr).InnerText);
            Assert.Equal("在庫管理", p_Newest.SelectSingleNode("dc:subject", p_NsMgr).InnerText);
            Assert.Equal("2026-12-02", p_Newest.SelectSingleNode("dc:date", p_NsMgr).InnerText);
        }

        [Fact]
        public void BodyWithoutDescriptionLeavesFeedUnchanged()
        {
            byte[] p_Before = File.ReadAllBytes(RDF_FILE_PATH);
            // Delivery must fail before writing: Flush and Close are not called here, and the byte
            // comparison proves the file unchanged.
            Assert.Throws<NullReferenceException>(() => m_Protocol.DeliverNotification(new NotificationHeaders[0],
                Body("鈴木", "2026-12-01", "<ProjectName>受注管理</ProjectName><WorkTime>3</WorkTime>")));
            Assert.Equal(p_Before, File.ReadAllBytes(RDF_FILE_PATH));
        }
    }
}
