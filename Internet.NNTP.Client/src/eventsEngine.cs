/*
 * Declares the delegate types for events in seven areas: attachment probes, message lists, message
 * pool loads, post updates, message downloads, message reads and group updates. Each delegate
 * takes the sender and an event-args object named after the same event. Most areas have start,
 * progress and finish handlers, and downloads have a second set for multipart messages. The
 * attachment probe has only a finish handler and a progress handler.
 */
namespace Internet.NNTP.Client 
{
  //AttachmentProbe
  public delegate void eventHandlerAttachmentProbe(
    object sender, eventArgsFinishAttachmentProbe e);
  /// <summary>
  /// The attachment probe filter raises this with the counts of answered and pending messages after
  /// every tenth pending count.
  /// </summary>
  public delegate void eventHandlerProgressAttachmentProbe(
    object sender, eventArgsProgressAttachmentProbe e);
  //MessagesList
  public delegate void eventHandlerStartMessagesList(object sender,
    eventArgsStartMessagesList e);
  /// <summary>
  /// Each area has its own args types, so a handler written for one area's event cannot be attached
  /// to another's.
  /// </summary>
  public delegate void eventHandlerProgressMessagesList(object sender,
   eventArgsProgressMessagesList e);
  public delegate void eventHandlerFinishMessagesList(object sender,
    eventArgsFinishMessagesList e);
  //MessagesPoolLoad
  public delegate void eventHandlerStartMessagesPoolLoad(object sender,
    eventArgsStartMessagesPoolLoad e);
  public delegate void eventHandlerProgressMessagesPoolLoad(object sender,
    eventArgsProgressMessagesPoolLoad e);
  public delegate void eventHandlerFinishMessagesPoolLoad(object sender,
    eventArgsFinishMessagesPoolLoad e);
  //Post
  public delegate void eventHandlerStartPostUpdate(object sender,
    eventArgsStartPostUpdate e);
  public delegate void eventHandlerProgressPostUpdate(object sender,
    eventArgsProgressPostUpdate e);
  public delegate void eventHandlerFinishPostUpdate(object sender,
    eventArgsFinishPostUpdate e);
  //DownloadMessage
  public delegate void eventHandlerStartDownloadMessage(object sender,
    eventArgsStartDownloadMessage e);
  public delegate void eventHandlerProgressDownloadMessage(object sender,
    eventArgsProgressDownloadMessage e);
  public delegate void eventHandlerFinishDownloadMessage(object sender,
    eventArgsFinishDownloadMessage e);
  /// <summary>
  /// Multipart downloads get their own start, progress and finish types, separate from those for
  /// single-message downloads.
  /// </summary>
  public delegate void eventHandlerStartDownloadMultipartMessage(object sender,
    eventArgsStartDownloadMultipartMessage e);
  public delegate void eventHandlerProgressDownloadMultipartMessage(object sender,
    eventArgsProgressDownloadMultipartMessage e);
  public delegate void eventHandlerFinishDownloadMultipartMessage(object sender,
    eventArgsFinishDownloadMultipartMessage e);
  //ReadMessage
  public delegate void eventHandlerStartReadMessage(object sender,
    eventArgsStartReadMessage e);
  public delegate void eventHandlerProgressReadMessage(object sender,
    eventArgsProgressReadMessage e);
  public delegate void eventHandlerFinishReadMessage(object sender,
    eventArgsFinishReadMessage e);
  //GroupsUpdate
  public delegate void eventHandlerStartGroupsUpdate(object sender,
    eventArgsStartGroupsUpdate e);
  public delegate void eventHandlerProgressGroupsUpdate(object sender,
    eventArgsProgressGroupsUpdate e);
  public delegate void eventHandlerFinishGroupsUpdate(object sender,
    eventArgsFinishGroupsUpdate e);
}
