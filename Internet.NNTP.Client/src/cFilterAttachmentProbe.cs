using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace Internet.NNTP.Client 
  {
  public class cFilterAttachmentProbe : cFilter
  {
    private Hashtable msg_table;
    private int _count_messages;
    private DateTime _event_time;
    private BririVik.ASCIICodec codec;

    public event eventHandlerProgressAttachmentProbe _event_progress_messages_attachment_probe;
    public cFilterAttachmentProbe()
    {
      name = "Attachment Probe";
      msg_table = Hashtable.Synchronized(new Hashtable());
    }
    /// <summary>
    /// Probes the first part of each full message (in_value) on a server of param that holds it,
    /// else on the first server, and waits until every probe is answered or none came for 31
    /// seconds; time while a server is paused does not count. A message already verified is
    /// probed again only when out_value is true. Returns true when all were answered.
    /// </summary>
    public override bool filter(object in_value, object param, object out_value)
    {
      SortedList servers = (SortedList)param;
      ArrayList probes = new ArrayList();
      msg_table.Clear();
      foreach(cFullMessage fm in (ArrayList)in_value)
      {
        cMessageID part = fm.get_first_part();
        if(part == null || (fm.IsAttachmentVerified() && !(bool)out_value) || msg_table.ContainsKey(part.id))
          continue;
        msg_table.Add(part.id, fm);
        probes.Add(new cMessage(part));
      }
      _count_messages = msg_table.Count;
      if(servers.Count == 0)
        return _count_messages == 0;
      for(int i = 0; i < servers.Count; i++)
        ((cServer)servers.GetByIndex(i))._event_finish_message_attachment_probe += new eventHandlerAttachmentProbe(handlerAttachmentProbe);
      _event_time = DateTime.Now;
      foreach(cMessage article in probes)
      {
        cServer server = (cServer)servers.GetByIndex(0);
        for(int i = 0; i < servers.Count; i++)
          if(((cServer)servers.GetByIndex(i)).whereArticleIs(article.id) != null)
          {
            server = (cServer)servers.GetByIndex(i);
            break;
          }
        server.readAttachmentName(article);
      }
      while(msg_table.Count > 0 && DateTime.Now.Subtract(_event_time).TotalSeconds < 31)
      {
        Thread.Sleep(100);
        for(int i = 0; i < servers.Count; i++)
          if(((cServer)servers.GetByIndex(i)).IsPaused() || ((cServer)servers.GetByIndex(i)).IsPausing())
            _event_time = DateTime.Now;
      }
      for(int i = 0; i < servers.Count; i++)
        ((cServer)servers.GetByIndex(i))._event_finish_message_attachment_probe -= new eventHandlerAttachmentProbe(handlerAttachmentProbe);
      return msg_table.Count == 0;
    }
    /// <summary>
    /// Handles the result of one attachment probe. It takes the message out of the pending table
    /// and records its encoding and attachment name, or a failure when the code is negative.
    /// Synchronized, as results arrive on several connections at once.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    private void handlerAttachmentProbe(object sender, eventArgsFinishAttachmentProbe e)
    {
          DateTime now = DateTime.Now;
          _event_time = now;
          if(msg_table.ContainsKey(e.article.id))
          {
            cFullMessage fm =  (cFullMessage)msg_table[e.article.id];
            msg_table.Remove(e.article.id);
            if(e.code >= 0)
            {
              cMessage.Encoding encoding = e.article.getEncoding();
              switch(encoding)
              {
                  case cMessage.Encoding.UUCODE:
                      fm.setFlag(cFullMessage.Flag.EncodingUUCODE);
                      break;
                  case cMessage.Encoding.BASE64:
                      fm.setFlag(cFullMessage.Flag.EncodingBASE64);
                      break;
                  case cMessage.Encoding.YENC:
                      fm.setFlag(cFullMessage.Flag.EncodingYENC);
                      break;
                  case cMessage.Encoding.NO_ATTACHMENT:
                      fm.setFlag(cFullMessage.Flag.EncodingNONE);
                      break;
              }
              if(e.article.attachment_name != null)
                  fm.attachment_name = e.article.attachment_name;
                else
                  fm.attachment_name = "";

              fm.id = e.article.id;
              fm.setAttachmentVerified(true);
            }
            else
            {
              if(fm.message_table().Contains(e.article.id))
              {
                ((cMessageID)fm.message_table()[e.article.id])
                  .state = (int)cMessageID.State.NotFound;
              }
              fm.setFlag(cFullMessage.Flag.HasNotFoundParts);
              fm.setFlag(cFullMessage.Flag.AttachmentCheckFailed);
              fm.setAttachmentVerified(false);
              fm.attachment_name = "";
            }
          }
      // Progress is reported each time the pending count reaches a multiple of ten, which includes
      // zero when the last message finishes.
      if(msg_table.Count % 10 == 0)
        raise__event_progress_messages_attachment_probe(this, 
          new eventArgsProgressAttachmentProbe(
          _count_messages - msg_table.Count,
          msg_table.Count));
    }

    /// <summary>
    /// Synchronized so that handlers running on several connections do not raise the event at the
    /// same moment.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    protected void raise__event_progress_messages_attachment_probe(object sender, eventArgsProgressAttachmentProbe e)
    {
      if(_event_progress_messages_attachment_probe != null)
        _event_progress_messages_attachment_probe(sender, e);
    }
  
		unsafe 	public void __dtor()
		{
      GC.SuppressFinalize(this);
      GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
		 }
    }
	}//namespace
