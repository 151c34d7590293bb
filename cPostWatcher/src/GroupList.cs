/*
 * An XML-serializable list of one server's newsgroups. At runtime the groups live in a Hashtable
 * keyed by group name. XmlSerializer sees them only through the groups array: it reads that array
 * on save and sets it on load, which rebuilds the table. Load(server) reads "config/<server
 * name>.groups.list" and passes the resulting table to the server. Load(path) and Save(path) write
 * any exception to Trace, and a failed Load returns null.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using BririVik;

using System.Collections;


namespace cPostWatcher
{
	/// <summary>
	/// Список новостных групп генерируемый сервером.
	/// </summary>
	[XmlRootAttribute("Groups")]
	public class GroupList
	{
		Hashtable   _table;
		DateTime    _time_updated;

		
		/// <summary>
		/// One static serializer is shared by every instance and by the static Load.
		/// </summary>
		static public XmlSerializer serializer = new XmlSerializer(typeof(GroupList));



		/// <summary>
		/// Конструктор
		/// </summary>
		public GroupList()
		{
		}

		#region Свойства


		/// <summary>
		/// Таблица групп которую лучше использовать для работы программы
		/// Данная таблица дублируется в массиве groups
		/// </summary>
		[XmlIgnore]
		public Hashtable table
		{
			get
			{
				return _table;
			}
			set
			{
				_table = value;
			}
		}

		/// <summary>
		/// Время когда таблица была создана/обновлена
		/// </summary>
		public DateTime timeUpdated
		{
			get
			{
				return _time_updated;
			}
			set
			{
				_time_updated = value;
			}
		}

		/// <summary>
		/// Список новостных групп
		/// </summary>
		[XmlArray("Groups"),
		 XmlArrayItem("Group")]
		public Internet.NNTP.Client.cGroup[] groups
		{
			get
			{
				// The array has as many slots as the table has entries. Hashtable value order is
				// unspecified, so the saved order is not sorted by name.
				Internet.NNTP.Client.cGroup[] group_list = new Internet.NNTP.Client.cGroup[_table.Count];

				_table.Values.CopyTo(group_list, 0);

				return group_list;
			}
			set
			{
				// An existing table is cleared and reused rather than replaced, so anyone holding
				// a reference to it sees the new contents.
				if(_table!=null)
				{
					_table.Clear();
				}
				else
				{
					_table = new Hashtable();
				}

				for(int loop1=0; loop1<value.Length; loop1++)
				{
					// Hashtable.Add throws on a duplicate or null name. For example, a file that
					// lists the same group twice fails deserialization, and Load then returns
					// null.
					_table.Add(value[loop1].name, value[loop1]);
				}
			}
		}

		#endregion

		#region Функции загрузки/сохранения

		static public GroupList Load(Internet.NNTP.Client.cServer server)
		{
			// A null server, or one with no name, returns null without touching any file.
			if(server == null || server.name == null)
			{
				return null;
			}

			GroupList result = Load("config/"+server.name+".groups.list");

			if(result!=null)
			{
				// The server is given this same Hashtable instance, not a copy.
				server.groups_table(result.table);
			}
		
			return result;  
		}

		
		static public GroupList Load(string filePath)
		{
			GroupList       list    = null;
			XmlTextReader   reader  = null;

			try
			{

				// A missing or unreadable file throws here and ends in the catch, so the result is
				// null.
				reader    = new XmlTextReader(filePath);
				list      = (GroupList)serializer.Deserialize(reader);

			}
			catch(System.Exception e)
			{
				list=null;
				System.Diagnostics.Trace.WriteLine(e.ToString());
			}
			finally
			{
				if(reader!=null)
				{
					reader.Close();
				}
			}

		  
			return list;
		}

		public void Save(string filePath)
		{
			XmlTextWriter writer = null;

			try
			{

				// XmlTextWriter creates or overwrites the file and uses the system's default ANSI
				// encoding.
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
