// PLACEHOLDER: the NNTP engine is being written; replaced before commit.
using System;
using System.Collections;

namespace Internet.NNTP.Client
{
  public partial class cConnection
  {
    private const int BUFFER_SIZE = 4096;

    unsafe public cConnection(cServer server)
    {
      _init();
      _creator = server;
      _flag = (cFlag*)Module.OperatorNew((uint)sizeof(cFlag));
      Module.FlagSetValue(_flag, 0u);
      _replay = (cReplay*)Module.OperatorNew((uint)sizeof(cReplay));
      _socket = (cSocket*)Module.OperatorNew((uint)sizeof(cSocket));
      ClientEngine.NativeModule.InitSocket(_socket);
      _buffer = (sbyte*)Module.NewArray(BUFFER_SIZE);
      _number_of_retry = server.number_of_retry;
      _reconnect_timeout = server.reconnect_timeout;
    }

    void Run() { throw new NotImplementedException(); }
    public bool cmd_select_group(string name, cServerInfoForGroup info) { throw new NotImplementedException(); }
    public bool cmd_messages_list_probe(string name, cServerInfoForGroup info) { throw new NotImplementedException(); }
    private unsafe int internal_subcmd_article(sbyte* subcmd, int success_code, cMessageID msg, ArrayList groups) { throw new NotImplementedException(); }
  }
}
