/*
 * Stores and restores the full messages of one newsgroup as an XML file named
 * "./pool/<server>@<group>.result". Save(server, group) snapshots the group's full-message table
 * into message_array, which is the property the serializer writes. Load(server, name) deserializes
 * that file, subscribes the group on the server, clears it and moves the stored messages into it.
 * Load(path) reads the whole file into memory before parsing it. It returns null for a missing
 * file or on any exception, which it writes to Trace.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

using System.Diagnostics;


namespace cPostWatcher
{
	/// <summary>
	/// Результат работы программы для новостной группы.
	/// </summary>
	public class GroupResult 
	{

		static public XmlSerializer serializer = new XmlSerializer(typeof(GroupResult));

		Internet.NNTP.Client.cFullMessage[]       _message_array;


		public GroupResult()
		{
		}

		#region Свойства


		/// <summary>
		/// Массив объектов типа cFullMessage
		/// </summary>
		public Internet.NNTP.Client.cFullMessage[] message_array
		{
			get
			{
				return _message_array;
			}
			set
			{
				_message_array = value;
			}
		}

		#endregion

		#region Функции загрузки/сохранения

		// перенести сообщения объекта в группу
		public void load_group(Internet.NNTP.Client.cGroup group)
		{
			// Clearing first means the group ends up holding only the messages from the file.
			group.clear();
			group.move_messages(message_array);
		}



		static public GroupResult Load(Internet.NNTP.Client.cServer server, string group_name)
		{
			// Unlike GroupList.Load, this does not check server.name.
			if(server == null || group_name == null)
			{
				return null;
			}

			GroupResult result =  Load("./pool/" + server.name + "@" + group_name + ".result");

			if(result!=null)
			{
				// The group is subscribed only when the file loaded. The group object returned by
				// subscribe_group is the one that receives the messages.
				result.load_group(server.subscribe_group(group_name));
			}
		
			return result;  
		}

		
		static public GroupResult Load(string filePath)
		{
			GroupResult list = null;

			XmlTextReader   reader  = null;
			MemoryStream    strm    = null;
			FileStream      fs      = null;
			BinaryReader    br      = null;
			FileInfo        file_info=null;

			try
			{
				file_info = new FileInfo(filePath);

				// A missing file returns null without an exception; the finally block still runs,
				// with every handle null.
				if(!file_info.Exists)
				{
					return null;
				}
				else
				{
					// создаём файловый поток
					fs = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

					br =new BinaryReader(fs);

					// оперативная память
					strm = new MemoryStream();
					// Setting the length to the file size makes GetBuffer return at least that
					// many bytes and gives the stream a matching Length. The position stays 0, so
					// the XML reader starts at the beginning. For example, a 2048-byte file gives
					// Length 2048.
					strm.SetLength(file_info.Length);

					// The cast to int limits the file size to int.MaxValue bytes.
					br.Read(strm.GetBuffer(), 0, (int)file_info.Length);

					reader    = new XmlTextReader(strm);

					// Malformed XML throws here; list stays null and null is returned.
					list      = (GroupResult)serializer.Deserialize(reader);
				}

			}
			catch(System.Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.ToString());
			}
			finally
			{
				// The handles are closed in the reverse order of the layers: the XML reader first,
				// then the memory stream, the binary reader and the file stream.
				if(reader!=null)
				{
					reader.Close();
				}
				if(strm!=null)
				{
					strm.Close();
				}
				if(br!=null)
				{
					br.Close();
				}
				if(fs!=null)
				{
					fs.Close();
				}


			}

		  
			return list;
		}

		public void Save(Internet.NNTP.Client.cServer server, Internet.NNTP.Client.cGroup group)
		{
			// The array is sized from the table's count, and the table's values are copied into it
			// in the order the Hashtable enumerates them.
			_message_array         = new Internet.NNTP.Client.cFullMessage[group.full_message_table().Count];
			group.full_message_table().Values.CopyTo(_message_array, 0);

			Save("./pool/" + server.name + "@" + group.name + ".result");  
		}

		public void Save(string filePath)
		{
			XmlTextWriter writer = null;


			try
			{
				// An existing file of the same name is overwritten.
				writer = new XmlTextWriter(filePath, System.Text.Encoding.Default);
				writer.Formatting = Formatting.Indented;
				serializer.Serialize(writer, this);

			}
			catch(System.Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.ToString());
			}
			finally
			{
				if(writer!=null)
				{
					writer.Close();
				}
			}
		}

		#endregion

	}
}
