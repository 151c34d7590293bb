using System.Windows.Forms;
using System.Xml.Serialization;
using cMatrix;
using ProgressTreeView;
using cMyXml;
using Internet.NNTP.Client;
using Utility.Classes;
using FtpService;


namespace cPostWatcher
{
}
