/*
 * Loads key/value settings from an XML file into a Hashtable that is kept in the ASP.NET cache
 * under the file's physical path. Initialize takes the table from the cache when it is there.
 * Otherwise it reads the file, retrying with a "../../bbs/" prefix when the file is not found,
 * builds a new table and caches it with a file dependency and a 12-second absolute expiry. The
 * indexer reads and writes the loaded table. Settings creates one shared instance under a lock and
 * calls Initialize again on each later access.
 */
namespace soldatia
{
	using System;
	using System.Collections;
	using System.Xml;
	using System.Web;
	using System.Web.Caching;

	/// <summary>
	/// XML配置文件操作基类
	/// </summary>
	public class Config
	{
		#region 私有静态变量
		/// <summary>
		/// Serializes the create-or-refresh step in Settings across requests.
		/// </summary>
		private static readonly object _lockobject = new object();
		private static Config _settings;
		#endregion

		#region 私有变量
		/// <summary>
		/// 相对于站点根目录的配置文件路径
		/// </summary>
		private string _filename;
		/// <summary>
		/// 当前页面目录下找不到配置文件时加在文件名前的路径，只对本次初始化有效
		/// </summary>
		private string _prefix;
		private Hashtable _hashtable;
		#endregion
		#region Public Methods
		public Config() {
            _filename = drameza.ConfigInfo.CustomConfigFile;
			Initialize();
		}

		public Config( string filename ) {
			_filename = filename;
			Initialize();
		}

		/// <summary>
		/// 初始化操作
		/// </summary>
		private void Initialize() {
			// The prefix is reset so that each load first tries the plain file name.
			_prefix = string.Empty;
			object obj = Caching.Get(ConfigFilePath);
			if ( obj != null ) {
				_hashtable = obj as Hashtable;
			} else {
                if ( !System.IO.File.Exists(ConfigFilePath) ) {
					// The prefix changes ConfigFilePath, so the check below tests the fallback
					// location.
					_prefix = "../../bbs/";
					//再次验证物理文件是否存在
                    if ( !System.IO.File.Exists(ConfigFilePath) ) {
						new Terminator().Throw("配置文件 " + _prefix + _filename + " 不存在或访问被拒绝。");
					}			
				}
				//读完整个文件后才换下正在使用的表，其他请求不会读到填了一半的表
				Hashtable _table = new Hashtable();
				XmlTextReader xtr = null;   //Xml读取类
				try {
					string _key = null;
					string _value = null;
					xtr = new XmlTextReader(ConfigFilePath);
					xtr.XmlResolver = null;
					xtr.WhitespaceHandling = WhitespaceHandling.None;
					xtr.MoveToContent();            //移动到内容
					while ( xtr.Read() ) {
						// The root is depth 0, so each Item sits at depth 3 and its Name and Value
						// at depth 4. A pair is stored when the Item's end tag is reached, and for
						// a duplicate key the first occurrence wins.
						if ( 3 == xtr.Depth && XmlNodeType.EndElement == xtr.NodeType && "Item" == xtr.Name ) {
							//写入完整的一对键名、键值
							if ( !_table.ContainsKey(_key) ) {
								_table.Add(_key, _value);
							}
						} else if ( 4 == xtr.Depth && xtr.IsStartElement() ) {
							if ( "Name" == xtr.Name ) {
								_key = xtr.ReadString();
							} else if ( "Value" == xtr.Name ) {
								_value = xtr.ReadString();
							}
						}
					}
				} finally {
					if ( xtr != null ) {
						xtr.Close();
						xtr = null;
					}
				}
				_hashtable = _table;
                // The entry leaves the cache when the file changes or after 12 seconds, whichever
                // comes first, and the next Initialize then rereads the file.
                Caching.Set(ConfigFilePath, _hashtable, new CacheDependency(ConfigFilePath), DateTime.Now.AddSeconds(12));	//以绝对过期方式插入缓存，十二秒后过期
			}
		}

		/// <summary>
		/// 移除自身缓存
		/// </summary>
		public void RemoveSelfCache() {
			// Removing the entry forces the next Initialize on this path to read the file again.
			Caching.Remove(this.ConfigFilePath);
		}

		#endregion

		#region Properties
		public string this[string key] {
			get {
				// A missing key returns string.Empty rather than null.
				if ( _hashtable.ContainsKey(key) ) {
					return _hashtable[key].ToString();
				} else {
					return string.Empty;
				}
			}
			set {
				// Setting a value only changes the in-memory table; the file is not written.
				_hashtable[key] = value;
			}
		}

		/// <summary>
		/// 配置文件的物理路径
		/// </summary>
		private string ConfigFilePath {
			get {
				// Names starting with "/" are mapped from the site root through Server.MapPath
				// when a request is present. Any other name goes through Fetch.MapPath with the
				// current prefix.
				if ( '/' == _filename[0] && HttpContext.Current != null ) {
					return HttpContext.Current.Server.MapPath(_filename);
				} else {
					return Fetch.MapPath(_prefix + _filename);
				}
			}
		}
		#endregion
		#region Config 单体对象
		public static Config Settings {
			get {
				lock ( _lockobject ) {
					if ( _settings == null ) {
						_settings = new Config();
						return _settings;
					}
					// Later accesses reuse the instance but call Initialize again, so its table
					// comes from the cache or from a fresh read of the file.
					_settings.Initialize();
				}
				return _settings;
			}
		}
		#endregion
	}
}
