namespace cPostWatcher
{
	/// <summary>
	/// The log levels as the log view names them; the values are those of Globals.LogLevel.
	/// </summary>
	public enum MessageLevelNames : uint
	{
		NNTP_error = (uint)Globals.LogLevel.NntpError,
		NNTP_session = (uint)Globals.LogLevel.NntpSession,
		NNTP_details = (uint)Globals.LogLevel.NntpDetails,
		General_error = (uint)Globals.LogLevel.GeneralError,
		General_details = (uint)Globals.LogLevel.GeneralDetails,
	}
}
