using Utility.Classes;


namespace cPostWatcher {
}
