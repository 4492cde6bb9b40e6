/*
 * Loads DICOM files with fo-dicom into a DicomFiles collection. Depending on its flags, it
 * anonymizes them, files them into a patient-study-series-image tree and tallies the values seen
 * per tag. Each file goes through Add, which applies the flags in a fixed order and appends the
 * file to Files. For tallying, a nested DumpWalker walks the file meta information and the dataset
 * and reports each element, sequence and fragment to AdditionalStructure, which fills
 * ValueCountList with ValueCount entries. The loaded datasets can be saved again as numbered .dcm
 * files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using dorvevia.resource;
using Dicom; 
using Dicom.IO.Buffer;

namespace dorvevia.basic
{
	#region "DashBoard.DicomFiles"	
	public class DicomFiles
	{
		/// <summary>
		/// The flags are read only inside Add, so changing one affects only files loaded
		/// afterwards.
		/// </summary>
		public bool IsCheckValueCount
		{
			get;
			set;
		} = false;

		public bool IsOnlyPublicTag
		{
			get;
			set;
        } = false;

		public bool IsPatientStruct
		{
			get;
			set;
		} = false;

        public bool IsAnonymize
        {
            get;
            set;
        } = false;



        private List<DicomFile> Files {
			get;
			set;
		} = new List<DicomFile>();

		/// <summary>
		/// Keyed by the tag's string form. It accumulates across every file loaded while
		/// IsCheckValueCount is on.
		/// </summary>
		private Dictionary<string, ValueCount> ValueCountList = new Dictionary<string, ValueCount>();

		public cDicomPatientBase DicomPatientBase = new cDicomPatientBase();


        private DicomAnonymizer m_Anonymizer = new DicomAnonymizer();


        public DicomFiles()
		{ 
		}

		#region "Load files"
		private int Add (DicomFile dcm, UInt16 nGroup, UInt16 nElement, string sAddTagValue)
		{
            if (IsAnonymize)
            {
                // Anonymizing first means the stamped tag, and the values read by the tree and the
                // walker, all come from the anonymized copy.
                dcm = m_Anonymizer.Anonymize(dcm);
            }

			// A group of 0 means no tag is stamped. Otherwise sAddTagValue is written with the PN
			// representation, whatever the tag.
			if (nGroup > 0)
			{
				var tmpTag = new DicomTag(nGroup, nElement);
				dcm.Dataset.AddOrUpdate<string>(DicomVR.PN, tmpTag, sAddTagValue);
			}

			if (IsPatientStruct)
			{
				SetPatientStruct(dcm);
			}

			if (IsCheckValueCount)
			{
				var walker1 = new DicomDatasetWalker(dcm.FileMetaInfo);
				walker1.Walk(new DumpWalker(this));
				var walker2 = new DicomDatasetWalker(dcm.Dataset);
				walker2.Walk(new DumpWalker(this));
			}

            Files.Add(dcm);
			return Count;
		}

		public CResult SetFile(string sFile, UInt16 nGroup , UInt16 nElement, string sAddTagValue)
        {
			CResult ret = h2dicom.GetDicomFile(sFile);

			if (ret.IsSucceed)
			{
				DicomFile dcm = ret.Value as DicomFile;
				// A successful open that yields no DicomFile is turned into a system error.
				if (dcm != null)
				{
					Add(dcm, nGroup, nElement, sAddTagValue);
				}
				else
				{
					ret.AddError(CResources.enMesasge.SystemError, "", sFile);
				}
			}

			return ret;
        }

		public CResult SetFiles(string[] asFiles)
		{
			CResult ret = new CResult();

			// A failing file is recorded and the loop goes on, so the result can hold several
			// errors while the good files are still loaded.
			for (int i = 0; i < asFiles.Length; i++)
			{
				string sFile = asFiles[i];
				CResult ret1 = h2dicom.GetDicomFile(sFile);
				if (ret1.IsSucceed)
				{	
					DicomFile dcm = ret1.Value as DicomFile;
					if (dcm != null)
					{
						Add(dcm, 0, 0, "");
					}
					else
					{
						ret.AddError(CResources.enMesasge.SystemError, "", sFile);
					}
				}
				else
				{
					ret.Add(ret1);
				}

				ret1.Dispose();
			}

			return ret;
		}

        public int RemoveAt(int nIndex)
        {
            // An out-of-range index is ignored. Removal leaves DicomPatientBase and ValueCountList
            // unchanged.
            if (nIndex > -1 && Count > nIndex)
            {
                Files[nIndex] = null;
                Files.RemoveAt(nIndex);
            }

            return Count;
        }
        #endregion "Load files"


        public int Count
		{
			get
			{
				return Files.Count;
			}
		}
		 

		public CResult SaveAsDicomFile(string sFolder)
		{
			CResult ret = new CResult();
			try
			{
				for (int i = 0; i < Count; i++)
				{
					var ss = new DicomFile(Files[i].Dataset);
					// Files are named by zero-padded index, e.g. index 7 in folder F gives
					// F\00007.dcm. The first failure stops the loop and leaves earlier files
					// written.
					string sPath = string.Format(@"{0}\{1}.dcm", sFolder, i.ToString().PadLeft(5, '0'));
					ss.Save(sPath);
				}
			}
			catch (Exception ex)
			{
				ret.AddError(ex);
			}

			return ret;
		}

		public CResult SaveAsDicomFile(string sFolder, string sFileName)
		{
			CResult ret = new CResult();
			try
			{
				for (int i = 0; i < Count; i++)
				{
					var ss = new DicomFile(Files[i].Dataset);
					// Same numbering with the name in front: name "scan" and index 12 give
					// scan_00012.dcm.
					string sPath = string.Format(@"{0}\{1}_{2}.dcm", sFolder, sFileName, i.ToString().PadLeft(5, '0'));
					ss.Save(sPath);
				}
			}
			catch (Exception ex)
			{
				ret.AddError(ex);
			}

			return ret;
		}
		 



		#region "For DashBoard Design"

		private void SetPatientStruct(DicomFile dcm)
		{
			var tmp1 = dcm.FileMetaInfo.ToList();
			var tmp2 = dcm.Dataset.ToList();

			tmp1.AddRange(tmp2);
			if (tmp1.Count > 0)
			{
				// Every listed tag starts empty and receives the file's value if the file has that
				// tag. The list includes all four of cDicomPatientBase.LevelTags, which its Add
				// looks up, and a file lacking one of them is filed under the empty key.
				Dictionary<string, string> dicTags = new Dictionary<string, string>();
				dicTags.Add("(0008,0018)", "");
				dicTags.Add("(0008,0020)", "");
				dicTags.Add("(0008,0022)", "");
				dicTags.Add("(0008,0030)", "");
				dicTags.Add("(0008,0032)", "");
				dicTags.Add("(0008,0050)", "");
				dicTags.Add("(0008,0060)", "");
				dicTags.Add("(0008,0070)", "");
				dicTags.Add("(0008,0080)", "");
				dicTags.Add("(0008,1010)", "");
				dicTags.Add("(0008,1030)", "");
				dicTags.Add("(0008,1040)", "");
				dicTags.Add("(0008,1070)", "");
				dicTags.Add("(0008,1090)", "");
				dicTags.Add("(0008,2144)", "");
				dicTags.Add("(0010,0010)", "");
				dicTags.Add("(0010,0020)", "");
				dicTags.Add("(0010,0030)", "");
				dicTags.Add("(0010,0040)", "");
				dicTags.Add("(0018,0015)", "");
				dicTags.Add("(0018,0040)", "");
				dicTags.Add("(0018,0050)", "");
				dicTags.Add("(0018,1063)", "");
				dicTags.Add("(0018,1066)", "");
				dicTags.Add("(0018,5100)", "");
				dicTags.Add("(0020,000D)", "");
				dicTags.Add("(0020,000E)", "");
				dicTags.Add("(0020,0010)", "");
				dicTags.Add("(0020,0032)", "");
				dicTags.Add("(0020,0037)", "");
				dicTags.Add("(0020,103E)", "");
				dicTags.Add("(0028,0002)", "");
				dicTags.Add("(0028,0004)", "");
				dicTags.Add("(0028,0008)", "");
				dicTags.Add("(0028,0009)", "");
				dicTags.Add("(0028,0010)", "");
				dicTags.Add("(0028,0011)", "");
				dicTags.Add("(0028,0030)", "");
				dicTags.Add("(0028,0101)", "");
				dicTags.Add("(0028,0103)", "");
				dicTags.Add("(0028,0120)", "");
				dicTags.Add("(0028,1050)", "");
				dicTags.Add("(0028,1051)", "");
				dicTags.Add("(0028,1052)", "");
				dicTags.Add("(0028,1053)", "");

				for(int i=0; i<tmp1.Count; i++)
				{
                    DicomItem dim = tmp1[i];		 

					if (dim != null)
					{
						// Odd-numbered groups are private tags in DICOM, so this flag skips them.
						if (IsOnlyPublicTag && (dim.Tag.Group % 2).Equals(1))
						{ 								
							continue;
						}

						// ToUpper makes hex letters match the upper-case keys above, such as
						// "(0020,000D)".
						string sKey = dim.Tag.ToString().ToUpper();
						if (dicTags.ContainsKey(sKey))
						{
							string sVal = dicTags[sKey];
							// Once a tag holds a non-empty value, later items with the same tag
							// are skipped.
							if(sVal == "")
							{
								var dicElement = dim as DicomElement;
								if (dicElement != null)
								{
									// Values longer than 2048 bytes get a placeholder instead of
									// their text. A non-element item such as a sequence stays
									// empty.
									if (dicElement.Length > 2048)
									{
										sVal = "<large value not displayed>";
									}
									else
									{
										// Multiple values are joined with a backslash, the DICOM
										// value separator. For a UID, the registry name is
										// appended when fo-dicom knows it.
										sVal = string.Join("\\", dicElement.Get<string[]>());

										if (dicElement.ValueRepresentation == DicomVR.UI && dicElement.Count > 0)
										{
											var s = dicElement.Get<DicomUID>(0);
											var name = s.Name;
											if (name != "Unknown")
											{
												sVal = $"{sVal} {name}";
											}
										}
									}

								}

								dicTags[sKey] = sVal;
							}

						}
					}
				}

				// dcm is passed by ref but not reassigned there. The same dicTags instance is
				// shared by every node this call creates.
				DicomPatientBase.Add(dicTags, ref dcm);
			}
		}



		private void AdditionalStructure(string sKeyTag, string sTag, string sTagTitle, bool bBigValue, string sValue, int nLevel)
		{
			if (IsCheckValueCount)
			{
				bool bNew = true;

				// The key is the tag string alone, so the sKeyTag argument is ignored.
				sKeyTag = sTag;
				// Tracing the branches, only level 0 is counted. A deeper element either finds no
				// entry and is not created, or finds a level-0 entry whose level differs and is
				// not added. So sequence contents are never tallied, only the sequence tag itself.
				if (ValueCountList.ContainsKey(sKeyTag))
				{
					ValueCount vc = ValueCountList[sKeyTag];
					if (vc.Level == nLevel)
					{
						// Example: three files with values A, A and B for one tag leave its Values
						// as {A: 2, B: 1}.
						vc.AddValue(bBigValue, sValue);
						ValueCountList[sTag] = vc;
						bNew = false;
					}
				}


				if (bNew && nLevel == 0)
				{
					ValueCount vc = new ValueCount();
					vc.KeyTag = sKeyTag;
					vc.Tag = sTag;
					vc.TagTitle = sTagTitle;
					vc.Level = nLevel;
					vc.AddValue(bBigValue, sValue);
					ValueCountList.Add(sKeyTag, vc);
				}

			}
		}


		public List<string> GetValueCountKeys(bool bSort)
		{
			List<string> sKeys = new List<string>();
			sKeys = ValueCountList.Keys.ToList();
			if (bSort)
			{
				// The copy is sorted with the default string comparer; ValueCountList itself is
				// untouched.
				sKeys.Sort();
			}

			return sKeys;
		}

		public ValueCount GetValueCount(string sTag)
		{
			// An unknown tag gives null rather than an exception.
			ValueCount vc = null;
			if(ValueCountList.ContainsKey(sTag))
			{
				vc = ValueCountList[sTag];
            }

            return vc;
        }
		#endregion "For DashBoard Design"
		 

		#region "DumpWalker class"
		class DumpWalker : IDicomDatasetWalker
		{
			private string Indent
			{
				get;
				set;
			}

			private int m_nLevel = 0;

			/// <summary>
			/// Depth of the walker inside sequences and fragments. It is raised on entering and
			/// lowered on leaving, and it is the level passed to AdditionalStructure.
			/// </summary>
			private int Level
			{
				get
				{
					return m_nLevel;
				}

				set
				{
					m_nLevel = value;
					Indent = string.Empty;
					for (int j = 0; j < Level; ++j)
					{
						Indent += "   ";
					}
				}
			}


			private DicomFiles Files
			{
				get;
				set;
			}


            public DumpWalker(DicomFiles dicomFiles)
            {
				Files = dicomFiles;
			}

			public void OnBeginWalk()
            {
			}
			 
            public bool OnElement(DicomElement element)
            {
				string sKey = "";

				string sTag = element.Tag.ToString();
				string sTagTitle = $"{element.Tag.DictionaryEntry.Name}";
				string sValueBase = "";
				bool bBigValue = false;

			 
				
				// Uses the same 2048-byte placeholder and UID naming as SetPatientStruct, so both
				// views show values alike.
				if (element.Length > 2048)
                {
					bBigValue = true;
					sValueBase = "<large value not displayed>";
				}
				else
				{
					bBigValue = false;
					sValueBase = string.Join("\\", element.Get<string[]>());

					if (element.ValueRepresentation == DicomVR.UI && element.Count >0)
					{
						var s = element.Get<DicomUID>(0);
						var name = s.Name;
						if (name != "Unknown")
						{
							sValueBase = $"{sValueBase} {name}";
						}
					}
				}


				Files.AdditionalStructure(sKey, sTag, sTagTitle, bBigValue, sValueBase, Level);

				// Returning true tells the walker to continue.
				return true;
			}

            public Task<bool> OnElementAsync(DicomElement element)
            {
                return Task.FromResult(OnElement(element));
            }

			/// <summary>
			/// An item inside a sequence adds one more level, so an element in an item of a
			/// top-level sequence reports level 2.
			/// </summary>
			public bool OnBeginSequenceItem(DicomDataset dataset)
			{
				Level++;
				return true;
			}

			public bool OnEndSequenceItem()
            {
				Level--;
				return true;
            }

			public bool OnBeginSequence(DicomSequence sequence)
			{
				string sKey = "";

				string sTag = sequence.Tag.ToString();
				string sTagTitle = $"{sequence.Tag.DictionaryEntry.Name}";
				string sValueBase = "";
				bool bBigValue = false;


				// The sequence is reported at its own level with an empty value before the walker
				// descends.
				Files.AdditionalStructure(sKey, sTag, sTagTitle, bBigValue, sValueBase, Level);
				Level++;
				return true;
			}

			public bool OnEndSequence()
            {
				Level--;
				return true;
            }

            public bool OnBeginFragment(DicomFragmentSequence fragment)
            {
				string sKey = "";

				string sTag = fragment.Tag.ToString();
				string sTagTitle = $"{fragment.Tag.DictionaryEntry.Name}";
				string sValueBase = "";
				bool bBigValue = false;


				Files.AdditionalStructure(sKey, sTag, sTagTitle, bBigValue, sValueBase, Level);

				Level++;
				return true;
			}

            public bool OnEndFragment()
            {
				Level--;
				return true;
            }

            public Task<bool> OnFragmentItemAsync(IByteBuffer item)
            {
                return Task.FromResult(OnFragmentItem(item));
            }

			public bool OnFragmentItem(IByteBuffer item)
			{
				// Fragment contents are neither read nor tallied.
				return true;
			}

            public void OnEndWalk()
            {
            }

        }
		#endregion "DumpWalker class"
	}


	/// <summary>
	/// Tally of the distinct values one tag took across files. Count is the number of distinct
	/// values, not of occurrences.
	/// </summary>
	public class ValueCount
	{
		public string KeyTag
		{
			get;
			set;
		} = "";

		public string Tag
		{
			get;
			set;
		} = "";

		public string TagTitle
		{
			get;
			set;
		} = "";

		public int Level
		{
			get;
			set;
		} = 0;

		public Dictionary<string, int> Values
		{
			get;
			set;
		} = new Dictionary<string, int>();

		public int Count
		{
			get
			{
				return Values.Count;
			}
		}


		public ValueCount()
		{

		}
		public int AddValue(bool bBigValue, string sValue)
		{
			
			if(bBigValue)
			{
				// Each large value gets a unique key with the current count appended, e.g. "<large
				// value not displayed>_3" when three values exist, so large values are counted one
				// by one.
				Values.Add($"{sValue}_{Values.Count}", 1);
			}
			else
			{
				if(Values.ContainsKey(sValue))
				{
					int nCount = Values[sValue];
					nCount++;
					Values[sValue] = nCount;
				}
				else
				{
					Values.Add(sValue, 1);
				}
			}

			return Count;
		}
	}
	#endregion "DashBoard.DicomFiles"


	#region "h2dicom"
	/// <summary>DICOM file access for DicomFiles</summary>
	public static class h2dicom
	{
		/// <summary>Opens a DICOM file: Value (style DicomFile) holds it; a file that cannot be read is an error.</summary>
		public static CResult GetDicomFile(string sFile)
		{
			CResult ret = new CResult();
			try
			{
				// A missing or unreadable path makes DicomFile.Open throw, and the exception is
				// recorded with the path.
				ret.SetValue(CResult.enValueStyle.DicomFile, DicomFile.Open(sFile));
			}
			catch (Exception ex)
			{
				ret.AddError(ex, sFile);
			}

			return ret;
		}
	}
	#endregion "h2dicom"


	#region "cDicomPatientBase"
	/// <summary>
	/// Patient - study - series - image tree of the files DicomFiles loads, keyed by Patient ID, Study
	/// Instance UID, Series Instance UID and SOP Instance UID. A node keeps the tag values of the first
	/// file that reached it; an image node also keeps its file.
	/// </summary>
	public class cDicomPatientBase
	{
		/// <summary>
		/// The order of these tags sets the tree depth: patient, study, series, image.
		/// </summary>
		private static readonly string[] LevelTags = { "(0010,0020)", "(0020,000D)", "(0020,000E)", "(0008,0018)" };

		public Dictionary<string, string> Tags { get; private set; } = null;

		public DicomFile File { get; private set; } = null;

		public Dictionary<string, cDicomPatientBase> Items { get; } = new Dictionary<string, cDicomPatientBase>();

		/// <summary>Files the tag values (keys "(gggg,eeee)") and the file under its patient, study and series.</summary>
		/// <returns>number of patients</returns>
		public int Add(Dictionary<string, string> dicTags, ref DicomFile dcm)
		{
			cDicomPatientBase node = this;
			foreach (string sTag in LevelTags)
			{
				// This lookup throws KeyNotFoundException if dicTags lacks a level tag.
				// SetPatientStruct always supplies all four.
				string sKey = dicTags[sTag];
				if (!node.Items.ContainsKey(sKey))
				{
					// All nodes created from one call share this dictionary instance, not copies.
					node.Items.Add(sKey, new cDicomPatientBase() { Tags = dicTags });
				}
				node = node.Items[sKey];
			}

			// A second file with the same SOP Instance UID replaces the first one here, while the
			// node's tags stay those of the first.
			node.File = dcm;
			return Items.Count;
		}
	}
	#endregion "cDicomPatientBase"
}
