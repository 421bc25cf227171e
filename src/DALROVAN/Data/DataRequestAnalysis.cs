/*
 * Turns a UTF-8 slot configuration text into a serializable ConfigData and writes it out in one of
 * two forms. SLotDataFile.processData decodes the bytes through DataProcessor.Deserialize.
 * ReadConfigData then fills ConfigData from the root keys, using the getMatrix helpers to turn
 * nested IList values into List<int> structures and getDataMiniGame to build ConfigDataMiniGame
 * entries. processWebData writes the source text to a WebData file and passes that file to
 * FileIOHelper.XorDataFile, while processNormalData stores the whole ConfigData with
 * BinaryFormatter in a Data file; both name the output by the parsed id and a version.
 * ConfigData's getters later flatten the lists into rectangular arrays and pad short rows with
 * zeros.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DALROVAN.Data
{
	/// <summary>
	/// Holds a four-byte flag, a timestamp, a version and a header length; InitData copies the
	/// first four bytes of flag, so flag needs at least four, and always sets the length to 14 and
	/// hands it back through hl.
	/// </summary>
	[System.Serializable]
	public sealed class FileHeader
	{
		public FileHeader()
		{
		}
		private void InitData(byte[] flag, int ts, int v, out int hl) {
			for (int i = 0; i < 4; i++)
				_flag[i] = flag[i];
			_timeStamp = (int)ts;
			_version = (int)v;
			_headerLen = (Int16)14;
			hl = _headerLen;
		}
		private int _timeStamp;
		private int _version;
		private Int16 _headerLen;
		private byte[] _flag = new byte[4];
	}
	
	/// <summary>
	/// Win thresholds with defaults mega 400, huge 150 and big 80; ReadConfigData overwrites each
	/// one only when its key appears under "wins", and it never sets _jackpot.
	/// </summary>
	[System.Serializable]
	public sealed class ConfigDataWins
	{
		public int _jackpot;
		public int _mega = 400;
		public int _huge = 150;
		public int _big = 80;
        public ConfigDataWins()
        {
        }
	}

    /// <summary>
    /// The Instance getter creates one object on first read and returns that same object
    /// afterwards; ShareBigWin is always 300.
    /// </summary>
    public sealed class ConfigDataWinsExt
    {
        public ConfigDataWinsExt()
        {
        }
        
        public static ConfigDataWinsExt Instance
        {
        	get
        	{
				if(_instance == null) _instance = new ConfigDataWinsExt();        			
        		return _instance;
        	}
        }
        
        public int ShareBigWin
        {
            get { return _bigShare;}
        }
        
        private static ConfigDataWinsExt _instance;
        private int _bigShare = 300;
    }
    
	/// <summary>
	/// One mini-game built by getDataMiniGame. _type is 1 to 5 depending on the source key, and
	/// _countType is 1 for a "count" threshold and 2 for "collect" or "percent". _listTypeData
	/// holds the values listed under miniGame[_miniGameName], and _typeItemCount is 1 when the
	/// first entry was a plain number or 2 when it was a nested list whose numbers were appended in
	/// turn.
	/// </summary>
	[System.Serializable]
	public sealed class ConfigDataMiniGame
	{
		public int _type;
		public string _typeName;
		public bool _mustOnActivePayLine;
		public int _countType;
		public int _count;
		public int _typeItemCount;
		public int _typeCount;
		
        public string _miniGameName;
        public List<int> _listTypeData;
        
		private FileHeader _header = new FileHeader();

        public ConfigDataMiniGame()
        {
        }
		
        /// <summary>
        /// For pair data this keeps the first value of each pair, so [5,10,7,20] with
        /// _typeItemCount 2 gives [5,7]; otherwise it copies every value. An empty source returns
        /// null rather than an empty list.
        /// </summary>
        public List<int> getX1DataList()
        {
            if (_listTypeData.Count == 0) return null;
            List<int> dst = new List<int>();
            if (_typeItemCount == 2)
            {
                for (int i = 0; i < _listTypeData.Count; i+=2)
                    dst.Add(_listTypeData[i]);
            }
            else
            {
                foreach (int i in _listTypeData)
                    dst.Add(i);
            }
        	return dst;
        }
        
        /// <summary>
        /// Only pair-shaped data becomes a table; any other _typeItemCount yields null.
        /// </summary>
        public Int16[,] getX2DataArray()
		{
            if (_typeItemCount == 2)
                return getX2Array(_listTypeData);
			return null;
		}

        /// <summary>
        /// Packs the flat list into rows of two, so [5,10,7,20] becomes {{5,10},{7,20}}, narrowing
        /// each value to Int16. The loop reads listSrc[i+1], so the count must be even.
        /// </summary>
        private Int16[,] getX2Array(List<int> listSrc)
        {
            if (listSrc.Count == 0) return null;
            Int16[,] dst = new Int16[listSrc.Count/2,2];
            if (dst != null)
            {
                for (int j = 0,i = 0; i < listSrc.Count; j++,i+=2)
    			{
                    dst[j, 0] = (Int16)listSrc[i];
                    dst[j, 1] = (Int16)listSrc[i+1];
    			}
            }
            
    		return dst;
        }

	}
	
	/// <summary>
	/// Parsed machine settings, kept as nested lists for BinaryFormatter; the get methods turn them
	/// into the array shapes the PandoraSlotLinePlay constructor takes.
	/// </summary>
	[System.Serializable]
	public class ConfigData
	{
		public ConfigData()
		{
		}

        /// <summary>
        /// Linear search by trigger name: when names repeat, the earliest entry wins, and null
        /// means no match.
        /// </summary>
        public ConfigDataMiniGame getMiniGame(string name)
        {
            foreach (ConfigDataMiniGame item in _listMiniGame)
            {
                if (item._miniGameName == name) return item;
            }
            return null;
        }
        
		/// <summary>
		/// Keeps column 0 of each auto row whose value is at most filterAuto, in source order; the
		/// result can be empty.
		/// </summary>
		public int[] getAutos(int filterAuto)
		{
			List<int> temp = new List<int>();
			for (int i = 0; i < _auto.Count;i++)
				if (_auto[i][0] <= filterAuto)
					temp.Add(_auto[i][0]);
			return temp.ToArray();
		}
		
		/// <summary>
		/// Uses the same filter as getAutos but is never empty when rows exist. For rows
		/// [[10],[20]] and filterUnit 5 nothing passes, so the array holds just 10, the first row's
		/// value.
		/// </summary>
		public int[] getBetUnits(int filterUnit)
		{
			List<int> temp = new List<int>();
			for (int i = 0; i < _betsUnit.Count;i++)
				if (_betsUnit[i][0] <= filterUnit)
					temp.Add(_betsUnit[i][0]);
			if (_betsUnit.Count > 0 && temp.Count == 0)
				temp.Add(_betsUnit[0][0]);
			return temp.ToArray();
		}

		public Int16[,,] getReels()
		{
			return get3DArray(_reels);
		}
		
		public Int16[,,] getFreeReels()
		{
			return get3DArray(_alternateReels);
		}
		
		public int[,] getPayLines()
		{
			return get2DArray(_payLines);
		}
		
		public int[,] getPayTables()
		{
			return get2DArray(_payTables);			
		}
		
		/// <summary>
		/// Collects column 0 of each row whose column 1 is at most filter, so every row needs two
		/// values; a null or empty source gives null.
		/// </summary>
		private int[] get1DArray(List<List<int>> listSrc,int filter)
		{
			if (listSrc == null) return null;
			if (listSrc.Count == 0) return null;
			List<int> temp = new List<int>();
			if (temp != null)
			{
				for (int i = 0; i < listSrc.Count; i++)
					if (listSrc[i][1] <= filter)
						temp.Add(listSrc[i][0]);
			}
			return temp.ToArray();
		}
		
		/// <summary>
		/// Sizes one slab per outer entry by the longest middle list plus one and the longest inner
		/// list, then copies, leaving unfilled cells zero. For example, two reels with 3 and 5 [id,
		/// weight] rows give [2, 6, 2], so each reel is followed by at least one all-zero row.
		/// Values are narrowed to Int16.
		/// </summary>
		private Int16[,,] get3DArray(List<List<List<int>>> listSrc)
		{
			if (listSrc == null) return null;
			if (listSrc.Count == 0) return null;
			int la = 0;
			int lb = 0;
			foreach(System.Collections.IList list in listSrc)
			{
				foreach(System.Collections.IList item in list)
					if(item.Count > lb)
						lb = item.Count;
				if(list.Count > la)
					la = list.Count;
			}
			Int16[,,] dst = new Int16[listSrc.Count, la + 1, lb];
			if (dst != null)
			{
				for(int x = 0; x < listSrc.Count; x++)
				{
					for(int y = 0; y < listSrc[x].Count; y++)
					{
						for(int z = 0; z < listSrc[x][y].Count; z++)
						{
							dst[x, y, z] = (Int16)listSrc[x][y][z];
						}
					}
				}
			}

			return dst;
		}
		
		/// <summary>
		/// Width is the longest row and shorter rows keep zero padding: rows [1,2,3] and [4] give
		/// {{1,2,3},{4,0,0}}.
		/// </summary>
		private int[,] get2DArray(List<List<int>> listSrc)
		{
			if (listSrc == null) return null;
			if (listSrc.Count == 0) return null;
			int l = 0;
			foreach (System.Collections.IList list in listSrc)
			{
				if (list.Count > l)
					l = list.Count;
			}
			int[,] dst = new int[listSrc.Count, l];
			if (dst != null)
			{
				for(int x = 0; x < listSrc.Count; x++)
				{
					for(int y = 0; y < listSrc[x].Count; y++)
					{
						dst[x, y] = listSrc[x][y];
					}
				}
			}

			return dst;
		}
		
		public string _id;
		public string _name;
		public int _level;
		/// <summary>
		/// _betsUnit comes from the "betsPerLine" key and _payTables from "payTable"; each inner
		/// list keeps its source length.
		/// </summary>
		public List<List<int>> _betsUnit;
		public List<List<int>> _auto;
		public List<List<int>> _payLines;
		public List<List<int>> _payTables;
		public List<List<List<int>>> _reels;
		public List<List<List<int>>> _alternateReels;
		public int _scatterToBox;
		public ConfigDataWins _wins = new ConfigDataWins();
		/// <summary>
		/// Stays true when the source has no dontShuffle key; any value other than the text true,
		/// in any case, sets it false.
		/// </summary>
		public bool _dontShuffle = true;
        public List<ConfigDataMiniGame> _listMiniGame = new List<ConfigDataMiniGame>();
	}

    /// <summary>
    /// Keeps the path of the last file read and the ConfigData built from it; each successful parse
    /// replaces _configData.
    /// </summary>
    class SLotDataFile
    {
        public string _fileName = string.Empty;
        public ConfigData _configData;

        public SLotDataFile()
        {
        }

        /// <summary>
        /// Decodes the bytes as UTF-8 and builds a new ConfigData only when the parse yields a
        /// dictionary. Any exception, such as null bytes or a non-numeric value hitting int.Parse
        /// in ReadConfigData, is caught and reported as false, and _configData may then hold a
        /// partly filled object.
        /// </summary>
        public bool processData(byte[] arrayBytes)
        {
            try
            {
                string textFromFile = System.Text.Encoding.UTF8.GetString(arrayBytes);
                IDictionary<string, object> rootDic = DALROVAN.Data.DataProcessor.Deserialize(textFromFile) as IDictionary<string, object>;
                if (rootDic != null)
                {
                    _configData = new ConfigData();
                    if (_configData != null)
                        ReadConfigData(rootDic);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        
        public void processWebData(string dataPath,string file,string version = "1")
        {
	        _fileName = dataPath + "/Editor/Config/" +file;
            byte[] arrayBytes = FileIOHelper.ReadBytes(_fileName);
            if (arrayBytes != null)
            {
                if (processData(arrayBytes))
                {
                	string web = dataPath + "/Editor/Config/WebData/" + _configData._id + "_" + version.ToString();
                    FileStream fs = new FileStream(web,
                               FileMode.Create,
                               FileAccess.Write);
                    if (fs != null)
                    {
                        StreamWriter sw = new StreamWriter(fs);
                        string sJSON = System.Text.Encoding.UTF8.GetString(arrayBytes);      
                        sw.Write(sJSON);      
                        // Closing the writer flushes the text and closes the stream before
                        // FileIOHelper.XorDataFile opens the same path.
                        sw.Close();  
                        FileIOHelper.XorDataFile(web);
                    }
                }
            }
        }
        /// <summary>
        /// A null read needs no separate check here: decoding null throws inside processData's try,
        /// which then returns false and nothing is written.
        /// </summary>
        public void processNormalData(string dataPath,string file,string version = "1")
        {
	        _fileName = dataPath + "/Editor/Config/" +file;
            byte[] arrayBytes = FileIOHelper.ReadBytes(_fileName);
	        if(processData(arrayBytes)) WriteConfig2DataFile(dataPath,version);
        }

        #region data

        /// <summary>
        /// Serializes the whole ConfigData graph to Editor/Config/Data/&lt;id&gt;_&lt;version&gt;,
        /// so every type reachable from it must carry [Serializable]. On failure the partial file
        /// is closed and deleted before the exception is rethrown; the later Close and Dispose on
        /// the closed stream do nothing further.
        /// </summary>
        private void WriteConfig2DataFile(string dataPath,string version = "1")
        {
	        using (FileStream fs = new FileStream(dataPath + "/Editor/Config/Data/" +_configData._id + "_" + version.ToString(), FileMode.Create, FileAccess.ReadWrite))
	        {
	            try
	            {
	                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
	                b.Serialize(fs, _configData);
	            }
	            catch (Exception)
	            {
	                string path = fs.Name;
	                fs.Close();
	                File.Delete(path);
	                throw;
	            }
	            finally
	            {
	                fs.Close();
	            }
	        }
        }

        /// <summary>
        /// id and name are read directly, while level and scatterToBox are parsed from their text
        /// form only when present. Matrix keys missing from root become empty lists, not null.
        /// Mini-games are probed in a fixed order (scatter, bonus, gift, box, prizePot) and tagged
        /// _type 1 to 5, so _listMiniGame keeps that order and skips any that getDataMiniGame
        /// rejects.
        /// </summary>
        private void ReadConfigData(IDictionary<string, object> root)
        {
            _configData._id = root["id"] as string;
            _configData._name = root["name"] as string;
            if (root.ContainsKey("level"))
                _configData._level = int.Parse(root["level"].ToString());
            if (root.ContainsKey("scatterToBox"))
                _configData._scatterToBox = int.Parse(root["scatterToBox"].ToString());
            _configData._betsUnit = getMatrix2List(root, "betsPerLine");
            _configData._auto = getMatrix2List(root, "auto");
            _configData._payLines = getMatrix2List(root, "payLines");
            _configData._payTables = getMatrix2List(root, "payTable");
            _configData._reels = getMatrix3List(root, "reels");
            _configData._alternateReels = getMatrix3List(root, "freeSpinReels");
            
			if (root.ContainsKey("wins"))
            {
                // Each threshold keeps its default unless its key is present; the mega value is
                // read from the "meta" key.
                IDictionary<string, object> root2 = root["wins"] as IDictionary<string, object>;
                if (root2 != null)
				{
					if (root2.ContainsKey("meta")) 
						_configData._wins._mega = int.Parse(root2["meta"].ToString());
					if (root2.ContainsKey("huge"))
						_configData._wins._huge = int.Parse(root2["huge"].ToString());
					if (root2.ContainsKey("big"))
						_configData._wins._big = int.Parse(root2["big"].ToString());
				}
			}
			if (root.ContainsKey("dontShuffle"))
			{
				if (root["dontShuffle"].ToString().ToLower() == "true")
					_configData._dontShuffle = true;
				else
					_configData._dontShuffle = false;
			}

            ConfigDataMiniGame miniGame;

            miniGame = getDataMiniGame(root, "scatter");
            if (miniGame != null)
            {
                miniGame._type = 1;
                _configData._listMiniGame.Add(miniGame);
            }

            miniGame = getDataMiniGame(root, "bonus");
            if (miniGame != null)
            {
                miniGame._type = 2;
                _configData._listMiniGame.Add(miniGame);
            }
            miniGame = getDataMiniGame(root, "gift");
            if (miniGame != null)
            {
                miniGame._type = 3;
                _configData._listMiniGame.Add(miniGame);
            }

            miniGame = getDataMiniGame(root, "box");
            if (miniGame != null)
            {
                miniGame._type = 4;
                _configData._listMiniGame.Add(miniGame);
            }

            miniGame = getDataMiniGame(root, "prizePot");
            if (miniGame != null)
            {
                miniGame._type = 5;
                _configData._listMiniGame.Add(miniGame);
            }
        }
        
        /// <summary>
        /// Flattens a list whose entries are numbers or lists of numbers, parsing each through its
        /// string form. ItemCount is set by the first entry that adds a value, 1 for a number and 2
        /// for a list, and later entries never change it. For example, [[5,10],[7,20]] gives
        /// [5,10,7,20] with 2, and [3,4] gives [3,4] with 1. A missing key returns an empty list
        /// with 0.
        /// </summary>
        private List<int> getMatrix1List(IDictionary<string, object> root, string key,out int ItemCount)
        {
            ItemCount = 0;
            List<int> retList = new List<int>();
			if (root.ContainsKey(key))
			{
                System.Collections.IList list = root[key] as System.Collections.IList;
				if (list.Count > 0)
				{
					foreach (Object item in list)
					{
						int value;
                        if (int.TryParse(item.ToString(), out value))
                        {
                            if (ItemCount == 0) ItemCount = 1;
                            retList.Add(value);
                        }
                        else
						{
                            foreach (Object item2 in item as System.Collections.IList)
                            {
                                if (ItemCount == 0) ItemCount = 2;
								retList.Add(int.Parse(item2.ToString()));
                            }
						}
					}
				}
			}
			return retList;
        }
        
        /// <summary>
        /// Every entry must itself be a list; each value is parsed through its string form, so 3
        /// and "3" both give 3. A missing key or an empty list gives an empty result.
        /// </summary>
        private List<List<int>> getMatrix2List(IDictionary<string, object> root, string key)
		{
			List<List<int>> ret = new List<List<int>>();
			if (root.ContainsKey(key))
			{
                System.Collections.IList list = root[key] as System.Collections.IList;
				if (list.Count > 0)
				{
					foreach (Object item in list)
					{
						List<int> temp = new List<int>();
						foreach (Object value in item as System.Collections.IList)
							temp.Add(int.Parse(value.ToString()));
						ret.Add(temp);
					}
				}
			}
			return ret;
		}
		
		/// <summary>
		/// The same parsing one level deeper, reel then row then value, keeping every inner length
		/// as given.
		/// </summary>
		private List<List<List<int>>> getMatrix3List(IDictionary<string, object> root, string key)
		{
			List<List<List<int>>> ret = new List<List<List<int>>>();
			if (root.ContainsKey(key))
			{
				System.Collections.IList list = root[key] as System.Collections.IList;
				if (list.Count > 0)
				{
					foreach (Object item in list)
					{
						List<List<int>> temp = new List<List<int>>();
						foreach (Object item1 in item as System.Collections.IList)
						{
							List<int> temp1 = new List<int>();
							foreach (Object value in item1 as System.Collections.IList)
								temp1.Add(int.Parse(value.ToString()));
							temp.Add(temp1);
						}
						ret.Add(temp);
					}
				}
			}
            return ret;
        }

        /// <summary>
        /// Returns null unless every step succeeds. A threshold must exist, checked as count first
        /// (_countType 1), then collect, then percent (both _countType 2). There must also be a
        /// trigger name, a miniGame object in root, and at least one value under miniGame[trigger].
        /// For example, {"count":3,"trigger":"pick"} with miniGame.pick = [[5,10],[7,20]] gives
        /// _count 3, _countType 1, _listTypeData [5,10,7,20] and _typeItemCount 2.
        /// </summary>
        private ConfigDataMiniGame getDataMiniGame(IDictionary<string, object> root, string key)
        {
            if (root.ContainsKey(key))
            {
                ConfigDataMiniGame ret = new ConfigDataMiniGame();
                if (ret != null)
                {
                    IDictionary<string, object> root2 = root[key] as IDictionary<string, object>;
                    // Stored in lower case, so the key "prizePot" becomes "prizepot".
                    ret._typeName = key.ToLower();
                    ret._countType = 1;
                    if (!root2.ContainsKey("count"))
					{
						if(!root2.ContainsKey("collect"))
						{
							if(!root2.ContainsKey("percent"))
								return null;
					        ret._count = int.Parse(root2["percent"].ToString());
					        ret._countType = 2;
						}
						else
						{
							ret._count = int.Parse(root2["collect"].ToString());
							ret._countType = 2;
						}
					}
                   	else
	                    ret._count = int.Parse(root2["count"].ToString());
					// Stays false when absent; when present, only the text false in any case gives
					// false, and anything else gives true.
					if (root2.ContainsKey("mustOnActivePayLine"))
                    {
                        if (root2["mustOnActivePayLine"].ToString().ToLower() == "false")
                            ret._mustOnActivePayLine = false;
                        else
                            ret._mustOnActivePayLine = true;
                    }
                    
                    if (!root2.ContainsKey("trigger")) return null;
                    ret._miniGameName = root2["trigger"] as string;

                    if (!root.ContainsKey("miniGame")) return null;

                    IDictionary<string, object> root3 = root["miniGame"] as IDictionary<string, object>;

                    ret._listTypeData = getMatrix1List(root3, ret._miniGameName,out ret._typeItemCount);
                    if(ret._listTypeData.Count > 0)
                        return ret;
                }
            }
            return null;
        }
        
        #endregion
    }
}
