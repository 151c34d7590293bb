using System.Windows.Forms;
using System.Xml.Serialization;
using cMatrix;
using cPostWatcher;
using cMyXml;
using com.prnewswire.contentNotifier;
using Utility.Configuration;
using Utility.Classes;
using FtpService;
using ftpUploader;
using Progress;
using ItemMap;


namespace cPostWatcher
{
}
