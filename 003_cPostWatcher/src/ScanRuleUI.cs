using System.Windows.Forms;
using System.Xml.Serialization;
using cMyXml;
using FolderBrowser;
using Internet.NNTP.Client;
using com.prnewswire.contentNotifier;
using ProgressTreeView;
using Utility.Configuration;
using Utility.Classes;
using FtpService;
using Progress;
using cPostWatcher;


namespace cPostWatcher
{
}
