using System.IO;
using cPostWatcher;
using Xunit;

public class cPostWatcherTests
{
	[Fact]
	public void GuiSettingsComeBackFromTheConfigFolder()
	{
		string old = Directory.GetCurrentDirectory();
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(Path.Combine(dir, "config"));
		Directory.SetCurrentDirectory(dir);
		try
		{
			// A first run has no file: the program then takes the defaults of new cGUICfg().
			Assert.Null(cGUICfg.Load());
			cGUICfg config = new cGUICfg();
			config.wordFilterItems = new[] { "linux" };
			config.Save();

			cGUICfg back = cGUICfg.Load();
			Assert.Equal(new[] { "linux" }, back.wordFilterItems);
			Assert.Equal("./download/", back.default_download_path);
		}
		finally
		{
			Directory.SetCurrentDirectory(old);
			Directory.Delete(dir, true);
		}
	}
}
