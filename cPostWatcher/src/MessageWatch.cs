/*
 * Reads one NNTP message on a worker thread and reports its progress through read_event.
 * choose_message fills message_id, message_group and message_number from a post or a full message.
 * start_read_message then runs threadrun_read_message, which subscribes to the read events of
 * every server, queues one read query on the first server, and waits on _done_event in 12-second
 * slices. The server event handlers refresh _event_time and forward progress, and the finish
 * handler releases the wait only for this watch's own query. If no server event arrives for 310
 * seconds, the thread stops every server and reports Error; otherwise it reports success or
 * failure from the query and unsubscribes its handlers.
 */
using System;
using System.Threading;
using System.Collections;


namespace cPostWatcher
{
	 /// <summary>
	 /// Event payload with a state, a text and a tag; the tag holds the ArrayList of read lines on
	 /// progress and success, and is null otherwise.
	 /// </summary>
	 public class readMessageEventArg{
		private string 	_message;
		private object	_tag;
		private State	_state;
		 public enum State{
			Created,
			InProcess,
			Success,
			Error,
			Aborted
		 };
		 

		 /// <summary>
		 /// A default-built argument starts as InProcess, not Created.
		 /// </summary>
		 public readMessageEventArg(){
			 state = State.InProcess;
			 message = "";
			 tag = null;
		 }
		 public readMessageEventArg(State stt, string msg){
			 state = stt;
			 message = msg;
			 tag = null;
		 }
		 public	readMessageEventArg(State stt, string msg, ArrayList text){
			 state = stt;
			 message = msg;
			 tag = text;
		 }
		 public 	string message{
			get{return _message;}
			set {_message = value;}
		}
		public 	object tag{
			 get{return _tag;}
			 set {_tag = value;}
		}
		public 	State state{
			 get {return _state;}
			 set{_state = value;}
		}
	}
	 // message watch
	 public class MessageWatch : cPostWatcher.Job{
		 public enum		State	{
			 Created,
			 RequestReadMessage,
			 ProcessReadMessage,
			 Success,
			 Error,
			 Aborted
		 };
		private string _message_id;
		 public 	string message_id{
			 get{return _message_id;}
			 set {_message_id = value;}
		 }
		 private string _message_group;
		 public 	string message_group{
			 get{return _message_group;}
			 set {_message_group = value;}
		 }
		private int _message_number;
		 public 	int message_number{
			 get{return _message_number;}
			 set {_message_number = value;}
		 }
		private State _state;
		 public 	State state{
			 get{return _state;}
			 set {_state = value;}
		 }
		/// <summary>
		/// Time of the last server event or resume; the wait loop measures the 310-second timeout
		/// from it.
		/// </summary>
		private DateTime _event_time;

		public event readMessageEventHandler read_event;

		/// <summary>
		/// The query of the current read; messageRead_Finished compares against it so that other
		/// queries finishing on a shared server do not wake this watch.
		/// </summary>
		private Internet.NNTP.Client.cQueryReadMessage _read_query = null;

		public MessageWatch(){
			message_id = null;
		}

		public MessageWatch(string msgid){
			message_id = msgid;
		}
		 /// <summary>
		 /// The worker thread's ThreadAbortException handler reports Aborted and unsubscribes the
		 /// handlers.
		 /// </summary>
		 public override void abort(){
			 base.abort();
			 if (_thread != null && _thread.IsAlive)
				 _thread.Abort();
		 }
		public override void cleanup(){
			base.cleanup();
			unsubscribe_handlers();
		}
		public override void pause(){
			base.pause();
			paused = true;
		}
		/// <summary>
		/// Resetting _event_time here stops time spent paused from counting toward the timeout.
		/// </summary>
		public override void resume(){
			_event_time = DateTime.Now;
			paused = false;
			base.resume();
		}

		/// <summary>
		/// Only ProcessReadMessage counts as busy, so a finished, failed or aborted watch can be
		/// started again.
		/// </summary>
		public override bool IsBusy(){
			return (state == State.ProcessReadMessage);
		}
		 /// <summary>
		 /// Takes the first entry the table's enumerator yields. An empty table gives a null id and
		 /// number 0; message_group is left unchanged.
		 /// </summary>
		 public string choose_message(Internet.NNTP.Client.cFullMessage msg){
			 var enumerator = msg.message_table().GetEnumerator();
			 var more = enumerator.MoveNext();
			 if (more){
				 message_id = ((Internet.NNTP.Client.cMessageID)enumerator.Value).id;
				 message_number = ((Internet.NNTP.Client.cMessageID)enumerator.Value).number;
			 }
			 else{
				 message_id = null;
				 message_number = 0;
			 }
			 return message_id;
		 }
		 /// <summary>
		 /// Uses the first full message of the post, then the first group in the group list that
		 /// holds its id, which overrides message_group and message_number. If no group matches,
		 /// both keep their earlier values; an empty message table nulls the id and group.
		 /// </summary>
		 public string choose_message(Internet.NNTP.Client.cPost post){
			 if (post.message_table.Count > 0)
			 {
				 var enumerator = post.message_table.GetEnumerator();
				 enumerator.MoveNext();
				 message_id = choose_message((Internet.NNTP.Client.cFullMessage)enumerator.Value);
				 if (message_id != null){
					 if (post.get_group_list().Count > 0)
					 {
						 for (int j=0; j<post.get_group_list().Count; j++)
						 {
							 // If there are a varities of groups we should look into group_list
							 Internet.NNTP.Client.cGroup group =(Internet.NNTP.Client.cGroup)post.get_group_list().GetByIndex(j);
							 if (group.IsMessageInGroup(message_id))
							 {
								 message_group = group.name;
								 message_number = ((Internet.NNTP.Client.cMessageID)group.message_table()[message_id]).number;
								 break;
							 }
						 }

					 } else {
						 message_group = null;
					 }

				 }

			 } else
			 {
				 message_id = null;
				 message_group = null;
			 }
			 return message_id;
		 }
		 void invoke_read_event(readMessageEventArg arg){
			 if (read_event != null)
				 read_event(this, arg);
		 }
		 /// <summary>
		 /// Returns false when busy or with no servers. The state is set before Start so IsBusy
		 /// turns true at once and a second call is refused.
		 /// </summary>
		 public bool start_read_message(){

			 if (IsBusy() || servers == null || servers.Count <= 0)
				 return false;

			 if (_thread != null && _thread.IsAlive)
				 _thread.Abort();

			 _thread = new Thread(new ThreadStart(threadrun_read_message));

			 state = State.ProcessReadMessage;
			 paused = false;
			 _thread.Start();

			 return true;

		 }
		 public 	void threadrun_read_message()
		 {
			 invoke_read_event(new readMessageEventArg(readMessageEventArg.State.InProcess, "Reading message..."));

			 try{

				 // Every server is subscribed even though the query goes only to the first, so
				 // finish events are heard from any of them.
				 for (int i=0; i<servers.Count; i++)
					 subscribe_handlers((Internet.NNTP.Client.cServer)servers.GetByIndex(i));

				 // A fresh event for each run, so a signal left over from an earlier read cannot
				 // release this wait.
				 _done_event = new AutoResetEvent(false);

				 Internet.NNTP.Client.cServer server =(Internet.NNTP.Client.cServer)servers.GetByIndex(0);

				 // Known before it is queued, so its finish is told from other reads' finishes.
				 _read_query = new Internet.NNTP.Client.cQueryReadMessage(message_id, message_group, message_number);
				 server.addQuery(_read_query);

				 _event_time = DateTime.Now;

				 // Wakes every 12 seconds to check the timeout. 310 s is 3,100,000,000 ticks at
				 // 100 ns each; a last event 312 s ago gives 3,120,000,000 ticks and fails. While
				 // paused the clock is reset on every wake, so a paused read never times out.
				 while (!_done_event.WaitOne(12000, false))
				 {
					 if (paused)
						 _event_time = DateTime.Now;

					 if (DateTime.Now.Ticks - _event_time.Ticks > (310L*10000000L))  // 310 seconds
					 {
						 state = State.Error;
						 for (int i=0; i<servers.Count; i++)
						 {
							 server =(Internet.NNTP.Client.cServer)servers.GetByIndex(i);
							 if (server != null)
								 server.stop();
						 }
						 state = State.Error;
						 invoke_read_event(new readMessageEventArg(readMessageEventArg.State.Error, "Failed: timeout on reading message"));
						 unsubscribe_handlers();
						 return;
					 }

				 }

				 // The finish signal only ends the wait; IsDone decides the outcome, and on
				 // success the read lines go out as the tag.
				 if (_read_query.IsDone())
				 {
					 state = State.Success;
					 invoke_read_event(new readMessageEventArg(readMessageEventArg.State.Success, "Success: Message Reading Completed Succesfully", _read_query.text));

				 } else
				 {
					 state = State.Error;
					 invoke_read_event(new readMessageEventArg(readMessageEventArg.State.Error, "Failed: Message Reading failed"));
				 }


				 unsubscribe_handlers();

			 } catch (ThreadAbortException)
			 {

				 // Reached when abort() kills the thread while it is waiting.
				 state = State.Aborted;
				 invoke_read_event(new readMessageEventArg(readMessageEventArg.State.Aborted, "Aborted: Message Reading was aborted"));

				 unsubscribe_handlers();

			 }
		 }
		 /// <summary>
		 /// Removal with new delegate instances works because delegates compare equal by target and
		 /// method.
		 /// </summary>
		 void subscribe_handlers(Internet.NNTP.Client.cServer server){
			 server._event_start_read_message	+= new Internet.NNTP.Client.eventHandlerStartReadMessage (messageRead_Started);
			 server._event_progress_read_message += new Internet.NNTP.Client.eventHandlerProgressReadMessage (messageRead_Progress);
			 server._event_finish_read_message   += new Internet.NNTP.Client.eventHandlerFinishReadMessage (messageRead_Finished);
		 }
		 void unsubscribe_handlers(){
			 for (int i=0; i<servers.Count; i++)
				 unsubscribe_handlers((Internet.NNTP.Client.cServer)servers.GetByIndex(i));
		 }
		 void unsubscribe_handlers(Internet.NNTP.Client.cServer server){
			 server._event_start_read_message		-= new Internet.NNTP.Client.eventHandlerStartReadMessage   (messageRead_Started);
			 server._event_progress_read_message	-= new Internet.NNTP.Client.eventHandlerProgressReadMessage(messageRead_Progress);
			 server._event_finish_read_message		-= new Internet.NNTP.Client.eventHandlerFinishReadMessage  (messageRead_Finished);
		 }
		 
		 /// <summary>
		 /// Locking this serializes handler calls arriving from server threads; each event
		 /// refreshes _event_time and so keeps the wait from timing out.
		 /// </summary>
		 public void messageRead_Started(Object sender, Internet.NNTP.Client.eventArgsStartReadMessage e){
			 Monitor.Enter(this);
			 _event_time = DateTime.Now;

			 invoke_read_event(new readMessageEventArg(readMessageEventArg.State.InProcess , "Reading started..."));
			 Monitor.Exit(this);
		 }
		 /// <summary>
		 /// With 40 lines read, the text is "Readed 40 lines..." and the tag is the query's line
		 /// list.
		 /// </summary>
		 public void messageRead_Progress(Object sender, Internet.NNTP.Client.eventArgsProgressReadMessage e){
			 Monitor.Enter(this);
			 _event_time = DateTime.Now;
			 invoke_read_event(new readMessageEventArg(readMessageEventArg.State.InProcess , "Readed " 
				 + e.query.text.Count + " lines...", e.query.text));
			 Monitor.Exit(this);
		 }
		 public void messageRead_Finished(Object sender, Internet.NNTP.Client.eventArgsFinishReadMessage e){
			 Monitor.Enter(this);
			
			_event_time = DateTime.Now;
			 // Releases the waiting worker thread when its own read is finished; whether the read
			 // succeeded is decided there from the query, not here.
			 if (e.query == _read_query)
				 _done_event.Set();
			
			Monitor.Exit(this);

		 }
	 }
	
}
