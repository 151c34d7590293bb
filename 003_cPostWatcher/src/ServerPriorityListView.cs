using System.Windows.Forms;
#pragma warning disable 618

namespace cPostWatcher {
}
