using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using commonnet;

namespace PackMethods
{
	public partial class PackMethod : IDisposable
	{
		[return: MarshalAs(UnmanagedType.U1)]
		public delegate bool DisallowCmbPriorVersionHandler(string cmbSWVersion);

		private ModelerInfo _modelerInfo = new commonnet.ModelerInfo();

		public List<CmbInfo> _cmbList = new List<CmbInfo>();

		private int _cmbSequenceNum = 1;

		private double _cumulativeBuildTime;

		private double _cumulativePartVolume;

		private double _cumulativeSupportVolume;

		private double _gutterX = 0.25;

		private double _gutterY = 0.25;

		private double _envelopeHeight = 10.3;

		private double _envelopeWidth = 10.3;

		private bool _unrestrictedPack = true;

		private bool _shift;

		private bool _packAtCenter;

		private bool _postAddMergeNeeded;

		private bool _allowAutoRotate;

		private int _selectionSource;

		private double _initialPackStagger;

		private string _alreadyPacked = "";

		private string _oldPackList = "";

		private string _packName = "";

		private string _cmbComment = "";

		private string _lastCmbComment = "";

		private double _packSliceHeight = 0.01;

		private string _packBuildMode = "";

		private string _packPartMaterial = "";

		private string _packPartTip = "";

		private string _packSupportMaterial = "";

		private string _packSupportTip = "";

		private RandDOptions _rndOptions;

		private SacPartParamDelegate _sacPartCB;

		private DisallowCmbPriorVersionHandler _disallowCmbPriorVersion;

		public double CumulativeBuildTime
		{
			get
			{
				return _cumulativeBuildTime;
			}
		}

		public double CumulativePartVolume
		{
			get
			{
				return _cumulativePartVolume;
			}
		}

		public double CumulativeSupportVolume
		{
			get
			{
				return _cumulativeSupportVolume;
			}
		}

		public double PackSliceHeight
		{
			get
			{
				return _packSliceHeight;
			}
		}

		public string PackName
		{
			get
			{
				return _packName;
			}
			set
			{
				_packName = value;
			}
		}

		public bool UnrestrictedPack
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_unrestrictedPack = value;
			}
		}

		public bool Shift
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _shift;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_shift = value;
			}
		}

		public string CmbComment
		{
			get
			{
				return _cmbComment;
			}
		}

		public RandDOptions RndOptions
		{
			set
			{
				_rndOptions = value;
			}
		}

		public bool PostAddMergeNeeded
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _postAddMergeNeeded;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_postAddMergeNeeded = value;
			}
		}

		public bool AllowAutoRotate
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _allowAutoRotate;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_allowAutoRotate = value;
			}
		}

		public event DisallowCmbPriorVersionHandler DisallowCmbPriorVersionEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_disallowCmbPriorVersion = (DisallowCmbPriorVersionHandler)Delegate.Combine(_disallowCmbPriorVersion, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_disallowCmbPriorVersion = (DisallowCmbPriorVersionHandler)Delegate.Remove(_disallowCmbPriorVersion, value);
			}
		}

		public PackMethod()
		{
			_postAddMergeNeeded = false;
		}

		/// <summary>
		/// A part that cannot be read or is of a future file version is rejected. On success the
		/// cached pack list is discarded, so the next save rewrites it.
		/// </summary>
		public PackCompatInfo AddModelToPack(string cmbname, string originalName, int partID)
		{
			PackCompatInfo packCompatInfo = new PackCompatInfo();
			_postAddMergeNeeded = false;
			if (string.Compare(cmbname, "") == 0)
			{
				packCompatInfo.PackStatus = PackErrorCode.MissingCmb;
				return packCompatInfo;
			}
			CmbInfo cmbInfo = new CmbInfo(cmbname, deleteTempFile: true, partID)
			{
				originalPath = originalName
			};
			switch (cmbInfo.infoStatus)
			{
			case CmbInfoStatus.OK:
				packCompatInfo = addModelToGrid(cmbInfo, selectedPart: false);
				break;
			case CmbInfoStatus.FutureCMBVersion:
				packCompatInfo.PackStatus = PackErrorCode.FutureCMBVersion;
				break;
			case CmbInfoStatus.ExceptionFileError:
			case CmbInfoStatus.ExceptionError:
				packCompatInfo.PackStatus = PackErrorCode.ReadCMBFailed;
				break;
			}
			if (packCompatInfo.PackStatus != PackErrorCode.Success)
			{
				return packCompatInfo;
			}
			resetListPck();
			packCompatInfo.PackStatus = PackErrorCode.Success;
			return packCompatInfo;
		}

		public CmbInfo DeepCopyCmb(CmbInfo info)
		{
			CmbInfo cmbInfo = new CmbInfo(info);
			string text = cmbInfo.packString.ToString();
			// The braces around the whole pack string are removed from the copy only.
			if (text.StartsWith("{") && text.EndsWith("}"))
			{
				text = text.TrimStart('{');
				text = text.TrimEnd('}');
				cmbInfo.packString.Remove(0, cmbInfo.packString.Length);
				cmbInfo.packString.Append(text);
			}
			if (File.Exists(_oldPackList))
			{
				File.Delete(_oldPackList);
			}
			_oldPackList = "";
			return cmbInfo;
		}

		/// <summary>
		/// Writes the merged tray to jobName, or only reads estimates back when estimateOnly is
		/// set. Fails if any part file has changed on disk since it was loaded.
		/// </summary>
		public PackErrorCode savePackFile(string jobName, string mergeComment, [MarshalAs(UnmanagedType.U1)] bool estimateOnly, [MarshalAs(UnmanagedType.U1)] bool excludeSacTower, [MarshalAs(UnmanagedType.U1)] bool orderByMode)
		{
			PackErrorCode result = PackErrorCode.Success;
			string str = (estimateOnly ? "true" : "false");
			string str2 = (orderByMode ? "true" : "false");
			if (jobName.Length < 1)
			{
				return PackErrorCode.MissingCmb;
			}
			for (int i = 0; i < _cmbList.Count; i++)
			{
				if (System.IO.File.GetLastWriteTime(_cmbList[i].fullPath) != _cmbList[i].lastWriteTime)
				{
					return PackErrorCode.FileTimeModification;
				}
			}
			StringBuilder stringBuilder = new StringBuilder(512);
			// The command interpreter's temp directory decides where list.pck is written.
			Module1.doSpdqCmd("set ::tempFileDir", stringBuilder, stringBuilder.Capacity);
			Debug.WriteLine(string.Format("savePackFile() retrieved tmpFileDir as [{0}]", stringBuilder.ToString()));
			try
			{
				_oldPackList = Path.Combine(stringBuilder.ToString(), "list.pck");
			}
			catch (Exception ex)
			{
				Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.savePackFile, [{0}]", ex.ToString()));
				return PackErrorCode.PrintFailed;
			}
			if (File.Exists(_oldPackList))
			{
				File.Delete(_oldPackList);
			}
			try
			{
				savePackList(_oldPackList, excludeSacTower);
				StringBuilder stringBuilder2 = new StringBuilder();
				StringBuilder stringBuilder3 = new StringBuilder(200);
				object[] array = new object[6] { _oldPackList, jobName, mergeComment.ToString(), _modelerInfo.ControllerCMBVersion, str2, str };
				stringBuilder2.AppendFormat("packCmbs \"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\" {5}", array);
				// The paths are sent to the command interpreter, so backslashes are turned into
				// forward slashes.
				stringBuilder2.Replace('\\', '/');
				Module1.doSpdqCmd(stringBuilder2.ToString(), stringBuilder3, stringBuilder3.Capacity);
				// An empty reply means success. Any non-empty reply leaves the result as Success
				// but skips updating the estimates.
				if (stringBuilder3.Length == 0)
				{
					if (!estimateOnly)
					{
						result = PackErrorCode.Success;
						_lastCmbComment = mergeComment.ToString();
						// After a real pack the totals come from the merged file itself, and the
						// path is remembered so findJobName can reuse it when nothing has changed.
						CmbInfo cmbInfo = new CmbInfo(jobName, deleteTempFile: false, -1);
						_cumulativeBuildTime = cmbInfo.timeEstimate;
						_cumulativePartVolume = cmbInfo.partVolume;
						_cumulativeSupportVolume = cmbInfo.supportVolume;
						_alreadyPacked = jobName;
					}
					else
					{
						result = PackErrorCode.Success;
						try
						{
							stringBuilder3.Clear();
							Module1.doSpdqCmd("set ::cumulativeBuildTime", stringBuilder3, stringBuilder3.Capacity);
							_cumulativeBuildTime = double.Parse(stringBuilder3.ToString(), CultureInfo.InvariantCulture);
							stringBuilder3.Clear();
							Module1.doSpdqCmd("set ::cmbModelAmount", stringBuilder3, stringBuilder3.Capacity);
							_cumulativePartVolume = double.Parse(stringBuilder3.ToString(), CultureInfo.InvariantCulture);
							stringBuilder3.Clear();
							Module1.doSpdqCmd("set ::cmbSupportAmount", stringBuilder3, stringBuilder3.Capacity);
							_cumulativeSupportVolume = double.Parse(stringBuilder3.ToString(), CultureInfo.InvariantCulture);
							// In the estimate-only branch the pack list is deleted only after all
							// three values parse. A parse failure is logged and leaves a mix of
							// old and new totals.
							File.Delete(_oldPackList);
						}
						catch (Exception ex2)
						{
							Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.savePackFile reading estimates, [{0}]", ex2.ToString()));
						}
					}
				}
			}
			catch (Exception ex3)
			{
				if (File.Exists(_oldPackList))
				{
					File.Delete(_oldPackList);
				}
				Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.savePackFile, [{0}]", ex3.ToString()));
				return PackErrorCode.PrintFailed;
			}
			return result;
		}

		/// <summary>
		/// With checkEnvelope false, bbox is merged with the current tray extents and only the
		/// combined width and height must fit in the envelope. This allows moves that are checked
		/// later by shifting the whole group.
		/// </summary>
		public PackErrorCode jobFits(double[,] bbox, List<CmbInfo> jobList, [MarshalAs(UnmanagedType.U1)] bool checkOverlap, [MarshalAs(UnmanagedType.U1)] bool checkEnvelope)
		{
			if (checkEnvelope)
			{
				if (envelopeCheck(bbox) != PackErrorCode.Success)
				{
					return PackErrorCode.OutOfEnvelope;
				}
			}
			else
			{
				double[,] array = new double[2, 3];
				PackBoundingBox(array);
				if (bbox[0, 0] < array[0, 0])
				{
					array[0, 0] = bbox[0, 0];
				}
				if (bbox[0, 1] < array[0, 1])
				{
					array[0, 1] = bbox[0, 1];
				}
				if (bbox[1, 0] > array[1, 0])
				{
					array[1, 0] = bbox[1, 0];
				}
				if (bbox[1, 1] > array[1, 1])
				{
					array[1, 1] = bbox[1, 1];
				}
				array[1, 0] -= array[0, 0];
				array[1, 1] -= array[0, 1];
				array[0, 0] = 0.0;
				array[0, 1] = 0.0;
				if (envelopeCheck(array) != PackErrorCode.Success)
				{
					return PackErrorCode.OutOfEnvelope;
				}
			}
			// Overlap is checked whenever the pack is restricted, even if checkOverlap is false.
			if (!_unrestrictedPack || checkOverlap)
			{
				for (int i = 0; i < jobList.Count; i++)
				{
					if (jobsOverlap(bbox, jobList[i]))
					{
						return PackErrorCode.PartDoesNotFit;
					}
				}
			}
			return PackErrorCode.Success;
		}

		public PackErrorCode jobFits(double[,] bbox, List<CmbInfo> jobList, [MarshalAs(UnmanagedType.U1)] bool checkOverlap)
		{
			return jobFits(bbox, jobList, checkOverlap, checkEnvelope: true);
		}

		/// <summary>
		/// The envelope size is sent before every CmbFits query, so the check uses the current
		/// printer dimensions.
		/// </summary>
		public PackErrorCode jobFits(int id)
		{
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = new StringBuilder(200);
			double envelopeHeight = _envelopeHeight;
			double envelopeWidth = _envelopeWidth;
			stringBuilder.AppendFormat("SetEnvelopeSize {0} {1}", envelopeWidth.ToString(CultureInfo.InvariantCulture), envelopeHeight.ToString(CultureInfo.InvariantCulture));
			Module1.doSpdqCmd(stringBuilder.ToString(), stringBuilder2, stringBuilder2.Capacity);
			StringBuilder stringBuilder3 = new StringBuilder();
			StringBuilder stringBuilder4 = new StringBuilder(200);
			int num = id;
			stringBuilder3.AppendFormat("CmbFits {0}", num.ToString(CultureInfo.InvariantCulture));
			Module1.doSpdqCmd(stringBuilder3.ToString(), stringBuilder4, stringBuilder4.Capacity);
			if (stringBuilder4.Length > 0 && stringBuilder4.ToString().Equals("cmbPackSuccess"))
			{
				return PackErrorCode.Success;
			}
			return PackErrorCode.PartDoesNotFit;
		}

		public PackCompatInfo envelopeCheck(CmbInfo cmbOut)
		{
			PackCompatInfo packCompatInfo = new PackCompatInfo();
			packCompatInfo.PackStatus = envelopeCheck(cmbOut.boundingBox);
			if (packCompatInfo.PackStatus != PackErrorCode.Success)
			{
				if (packCompatInfo.PackStatus == PackErrorCode.OutOfEnvelope)
				{
					packCompatInfo.CMBMismatch = true;
					packCompatInfo.CmbXSize = cmbOut.boundingBox[1, 0] - cmbOut.boundingBox[0, 0];
					packCompatInfo.CmbYSize = cmbOut.boundingBox[1, 1] - cmbOut.boundingBox[0, 1];
				}
				else if (packCompatInfo.PackStatus == PackErrorCode.EnvelopeMinX)
				{
					packCompatInfo.CMBMismatch = true;
					packCompatInfo.CmbXSize = cmbOut.boundingBox[0, 0];
				}
				else if (packCompatInfo.PackStatus == PackErrorCode.EnvelopeMaxX)
				{
					packCompatInfo.CMBMismatch = true;
					packCompatInfo.CmbXSize = cmbOut.boundingBox[1, 0];
				}
				else if (packCompatInfo.PackStatus == PackErrorCode.EnvelopeMinY)
				{
					packCompatInfo.CMBMismatch = true;
					packCompatInfo.CmbYSize = cmbOut.boundingBox[0, 1];
				}
				else if (packCompatInfo.PackStatus == PackErrorCode.EnvelopeMaxY)
				{
					packCompatInfo.CMBMismatch = true;
					packCompatInfo.CmbYSize = cmbOut.boundingBox[1, 1];
				}
			}
			return packCompatInfo;
		}

		public PackErrorCode envelopeCheck(double[,] bbox)
		{
			double num = bbox[0, 0];
			double num2 = bbox[0, 1];
			double num3 = bbox[1, 0];
			double num4 = bbox[1, 1];
			if (num < 0.0)
			{
				return PackErrorCode.EnvelopeMinX;
			}
			// The maximum edges are allowed a tolerance of 1e-5 so that a part placed exactly at
			// the edge still fits. The minimum edges have no tolerance.
			if (num3 > _envelopeWidth + 1E-05)
			{
				return PackErrorCode.EnvelopeMaxX;
			}
			if (num2 < 0.0)
			{
				return PackErrorCode.EnvelopeMinY;
			}
			if (num4 > _envelopeHeight + 1E-05)
			{
				return PackErrorCode.EnvelopeMaxY;
			}
			return PackErrorCode.Success;
		}

		/// <summary>
		/// Centring turns off unrestricted mode for the duration and turns it back on afterwards,
		/// whatever it was before.
		/// </summary>
		public void autoCenterJob()
		{
			_initialPackStagger = 0.0;
			_unrestrictedPack = false;
			_shift = true;
			shiftAll("center");
			_unrestrictedPack = true;
		}

		public void packAtCenter([MarshalAs(UnmanagedType.U1)] bool center)
		{
			_packAtCenter = center;
		}

		public int partsOverlap()
		{
			int result = -1;
			for (int i = 0; i < _cmbList.Count; i++)
			{
				_cmbList[i].overlap = false;
			}
			int[] array = new int[_cmbList.Count];
			int[] array2 = new int[_cmbList.Count];
			for (int j = 0; j < array2.Length; j++)
			{
				array2[j] = _cmbList[j].modelNumber;
			}
			// The overlap flags come back in the same order as the model numbers sent. The result
			// is the highest index that overlaps, or -1 if none do.
			Module1.PackCmbOverlapAll(array.Length, array2, array);
			for (int k = 0; k < array.Length; k++)
			{
				if (array[k] != 0)
				{
					_cmbList[k].overlap = true;
					result = k;
				}
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isMergeNeeded(PointF currentLocation)
		{
			bool flag = false;
			if (_cmbList.Count < 1)
			{
				return false;
			}
			// More than one part always needs a merge. A single part needs one if it is rotated,
			// has been moved by more than 0.005, extends below zero, or has a newer file version
			// than the controller.
			flag = _cmbList.Count > 1;
			CmbInfo cmbInfo = _cmbList[0];
			if (_cmbList.Count == 1)
			{
				if (cmbInfo.rotateAngle != 0.0)
				{
					flag = true;
				}
				double x = cmbInfo.nodeLocation.X;
				if (Math.Abs((float)(x - currentLocation.X)) > 0.005)
				{
					flag = true;
				}
				double y = cmbInfo.nodeLocation.Y;
				if (Math.Abs((float)(y - currentLocation.Y)) > 0.005)
				{
					flag = true;
				}
				if (cmbInfo.footprintBbox[0, 0] < 0.0 || cmbInfo.footprintBbox[0, 1] < 0.0)
				{
					flag = true;
				}
				if (cmbInfo.majorVersion > _modelerInfo.CMBMajorVersion || (cmbInfo.majorVersion == _modelerInfo.CMBMajorVersion && cmbInfo.minorVersion > _modelerInfo.CMBMinorVersion))
				{
					flag = true;
				}
			}
			return flag;
		}

		/// <summary>
		/// Reuses the last packed file when the part list and the comment are both unchanged.
		/// Otherwise it deletes the old file, but only if it lies in the temp directory, and
		/// returns the default pack path. With needPack false the first part's path is returned
		/// directly, so the list must not be empty.
		/// </summary>
		public string findJobName([MarshalAs(UnmanagedType.U1)] bool needPack, string mergeComment)
		{
			StringBuilder stringBuilder = new StringBuilder(512);
			Module1.doSpdqCmd("set ::tempFileDir", stringBuilder, stringBuilder.Capacity);
			StringBuilder stringBuilder2 = new StringBuilder();
			stringBuilder2.Append("");
			if (needPack)
			{
				if (File.Exists(_oldPackList))
				{
					string text = System.IO.Path.Combine(stringBuilder.ToString(), "newList.pck");
					savePackList(text, excludeSacTower: false);
					StringBuilder stringBuilder3 = new StringBuilder(200);
					StringBuilder stringBuilder4 = new StringBuilder();
					stringBuilder4.AppendFormat("areFilesIdentical {{{0}}} {{{1}}}", _oldPackList, text);
					stringBuilder4.Replace('\\', '/');
					Module1.doSpdqCmd(stringBuilder4.ToString(), stringBuilder3, stringBuilder3.Capacity);
					if (stringBuilder3.ToString().IndexOf("true") != -1 && string.Equals(_lastCmbComment, mergeComment.ToString()))
					{
						stringBuilder2.Append(_alreadyPacked);
					}
					else
					{
						StringBuilder stringBuilder5 = new StringBuilder();
						stringBuilder5.Append(Path.GetDirectoryName(_alreadyPacked));
						stringBuilder5.Replace('\\', '/');
						if (string.Equals(stringBuilder5.ToString(), stringBuilder.ToString()))
						{
							File.Delete(_alreadyPacked);
						}
						stringBuilder2.Append("");
					}
					File.Delete(text);
				}
				if (stringBuilder2.Length <= 1)
				{
					try
					{
						stringBuilder2.Append(System.IO.Path.Combine(stringBuilder.ToString(), "pack.cmb.gz"));
					}
					catch (Exception ex)
					{
						Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.findJobName, [{0}]", ex.ToString()));
						return null;
					}
				}
			}
			else
			{
				stringBuilder2.Append(_cmbList[0].fullPath);
			}
			stringBuilder2.Replace('\\', '/');
			return stringBuilder2.ToString();
		}

		public PackCompatInfo sendToModeler([MarshalAs(UnmanagedType.U1)] bool immediateBuild, string jobName, string modelerIP)
		{
			StringBuilder stringBuilder = new StringBuilder(512);
			Module1.doSpdqCmd("set ::userName", stringBuilder, stringBuilder.Capacity);
			PackCompatInfo packCompatInfo = new PackCompatInfo();
			if (string.Compare(jobName, "") == 0)
			{
				packCompatInfo.PackStatus = PackErrorCode.MissingCmb;
				return packCompatInfo;
			}
			CmbInfo cmbInfo = new CmbInfo(jobName, deleteTempFile: false, -1);
			packCompatInfo = envelopeCheck(cmbInfo);
			if (packCompatInfo.PackStatus != PackErrorCode.Success)
			{
				return packCompatInfo;
			}
			Module1.doSpdqCmd("establishConnection", null, 0);
			bool flag = false;
			string text = "";
			// Paths containing a tilde or an apostrophe are copied to a temp name before sending;
			// the copy is deleted afterwards. If the copy fails, the original path is sent.
			if (Regex.IsMatch(jobName, "['~']+"))
			{
				string text2 = System.IO.Path.GetExtension(jobName).ToLower();
				if (text2.Equals(".gz"))
				{
					text2 = ".cmb.gz";
				}
				StringBuilder stringBuilder2 = new StringBuilder(512);
				Module1.doSpdqCmd($"tempFilename [file join [set ::tempFileDir] pack{text2}]", stringBuilder2, stringBuilder2.Capacity);
				text = stringBuilder2.ToString();
				if (!text.Equals(""))
				{
					try
					{
						System.IO.File.Copy(jobName, text);
						jobName = text;
						flag = true;
					}
					catch (Exception ex)
					{
						Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.sendToModeler doing file copy, [{0}]", ex.ToString()));
					}
				}
			}
			CmbSendStatus cmbSendStatus = cmbUtil.sendCmb(modelerIP, jobName, stringBuilder.ToString(), _packName, immediateBuild);
			if (cmbSendStatus == CmbSendStatus.cmbSend_Cantconnect)
			{
				packCompatInfo.PackStatus = PackErrorCode.UnableToConnect;
			}
			else if (cmbSendStatus == CmbSendStatus.cmbSend_Cancel)
			{
				packCompatInfo.PackStatus = PackErrorCode.UserCancel;
			}
			else if (cmbSendStatus == CmbSendStatus.cmbSend_Fail)
			{
				packCompatInfo.PackStatus = PackErrorCode.PrintFailed;
			}
			else if (cmbInfo != null)
			{
				StringBuilder stringBuilder3 = new StringBuilder();
				for (int i = 0; i < _cmbList.Count; i++)
				{
					int num = _cmbList[i].partID;
					if (num < 0)
					{
						int num2 = -num;
						stringBuilder3.AppendFormat("I{0}", num2.ToString());
					}
					else
					{
						stringBuilder3.Append(num.ToString());
					}
					if (i < _cmbList.Count - 1)
					{
						stringBuilder3.Append(",");
					}
				}
				bool useSacTower = false;
				bool fullHeightTower = false;
				double towerHeight = 0.0;
				if (_sacPartCB != null)
				{
					_sacPartCB(ref useSacTower, ref towerHeight, ref fullHeightTower);
				}
				ModelServerTypes.MSTrace.Dbg2(commonnet.DuluthUtil.StrataDatadir, cmbInfo.machineType.ToString(), cmbInfo.partMaterial.ToString(), cmbInfo.partTip.ToString(), cmbInfo.supportMaterial.ToString(), cmbInfo.supportTip.ToString(), cmbInfo.sliceHeight, cmbInfo.boundingBox, cmbInfo.timeEstimate, cmbInfo.partVolume, cmbInfo.supportVolume, stringBuilder3.ToString(), useSacTower, towerHeight, fullHeightTower);
			}
			if (flag)
			{
				try
				{
					System.IO.File.Delete(text);
				}
				catch (Exception ex2)
				{
					Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.sendToModeler doing file delete, [{0}]", ex2.ToString()));
				}
			}
			return packCompatInfo;
		}

		public int PartCount()
		{
			return _cmbList.Count;
		}

		/// <summary>
		/// After a part is removed, the totals are rebuilt from the parts that remain. When the
		/// tray becomes empty, numbering and stagger start again.
		/// </summary>
		public void RemovePart(string partNumber)
		{
			int count = _cmbList.Count;
			for (int i = 0; i < count; i++)
			{
				CmbInfo cmbInfo = _cmbList[i];
				int modelNumber = cmbInfo.modelNumber;
				if (string.Compare(modelNumber.ToString(CultureInfo.InvariantCulture), partNumber) == 0)
				{
					_cmbList.RemoveAt(i);
					StringBuilder stringBuilder = new StringBuilder();
					StringBuilder stringBuilder2 = new StringBuilder(200);
					modelNumber = cmbInfo.modelNumber;
					stringBuilder.AppendFormat("RemoveCmb \"{0}\"", modelNumber.ToString(CultureInfo.InvariantCulture));
					Module1.doSpdqCmd(stringBuilder.ToString(), stringBuilder2, stringBuilder2.Capacity);
					break;
				}
			}
			int count2 = _cmbList.Count;
			_cumulativeBuildTime = 0.0;
			_cumulativePartVolume = 0.0;
			_cumulativeSupportVolume = 0.0;
			for (int j = 0; j < count2; j++)
			{
				CmbInfo cmbInfo2 = _cmbList[j];
				_cumulativeBuildTime = cmbInfo2.timeEstimate + _cumulativeBuildTime;
				_cumulativePartVolume = cmbInfo2.partVolume + _cumulativePartVolume;
				_cumulativeSupportVolume = cmbInfo2.supportVolume + _cumulativeSupportVolume;
			}
			if (_cmbList.Count == 0)
			{
				_cmbSequenceNum = 1;
				_initialPackStagger = 0.0;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isPartPacked(string cmbPath)
		{
			bool result = false;
			for (int i = 0; i < _cmbList.Count; i++)
			{
				if (string.Compare(_cmbList[i].fullPath.ToString(), cmbPath.ToString()) == 0)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public PackCompatInfo isPackMaterialOK()
		{
			int i = 0;
			PackCompatInfo packCompatInfo = new PackCompatInfo();
			if (i < _cmbList.Count)
			{
				while (true)
				{
					packCompatInfo = isCmbMaterialAllowed(_cmbList[i]);
					if (packCompatInfo.PackStatus != PackErrorCode.Success)
					{
						break;
					}
					if (++i >= _cmbList.Count)
					{
						break;
					}
				}
			}
			return packCompatInfo;
		}

		public void printerDimensions(double h, double w, double xGutter, double yGutter)
		{
			_gutterX = xGutter;
			_gutterY = yGutter;
			_envelopeHeight = h;
			_envelopeWidth = w;
		}

		public void resetListPck()
		{
			if (File.Exists(_oldPackList))
			{
				File.Delete(_oldPackList);
			}
			_oldPackList = "";
		}

		public void ReorderCmbList(int oldndx, int newndx)
		{
			if (oldndx >= 0 && _cmbList.Count > oldndx && newndx >= 0 && _cmbList.Count > newndx && oldndx != newndx)
			{
				CmbInfo item = _cmbList[oldndx];
				_cmbList.RemoveAt(oldndx);
				_cmbList.Insert(newndx, item);
			}
		}

		public int ModelNumberAt(int partIndex)
		{
			int result = 0;
			if (partIndex >= 0 && partIndex < _cmbList.Count)
			{
				result = _cmbList[partIndex].modelNumber;
			}
			return result;
		}

		public string FullPathAt(int partIndex)
		{
			string result = "";
			if (partIndex >= 0 && partIndex < _cmbList.Count)
			{
				result = _cmbList[partIndex].fullPath;
			}
			return result;
		}

		public string BuildModeAt(int partIndex)
		{
			string result = "none";
			if (partIndex >= 0 && partIndex < _cmbList.Count)
			{
				result = _cmbList[partIndex].buildMode.ToString();
			}
			return result;
		}

		public double[,] BBoxAt(int partIndex)
		{
			double[,] array = new double[2, 3];
			if (partIndex >= 0 && partIndex < _cmbList.Count)
			{
				BBox.CopyBox(array, _cmbList[partIndex].footprintBbox);
			}
			return array;
		}

		public void SetBBoxAt(int partIndex, double[,] boundingBox)
		{
			if (partIndex >= 0 && partIndex < _cmbList.Count)
			{
				BBox.CopyBox(_cmbList[partIndex].footprintBbox, boundingBox);
			}
		}

		/// <summary>
		/// A location is set only once; a part already placed away from (0,0) keeps its position.
		/// </summary>
		public void updateNodeLocationAt(int partIndex, PointF location)
		{
			if (partIndex >= 0 && partIndex < _cmbList.Count)
			{
				CmbInfo cmbInfo = _cmbList[partIndex];
				if (cmbInfo.nodeLocation.X == 0f && cmbInfo.nodeLocation.Y == 0f)
				{
					cmbInfo.nodeLocation = location;
				}
			}
		}

		public List<PointF[]> rotatedContourListAt(int partIndex)
		{
			if (partIndex >= 0 && partIndex < _cmbList.Count)
			{
				return _cmbList[partIndex].rotatedContourList;
			}
			return null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool overlapAt(int partIndex)
		{
			if (partIndex >= 0 && partIndex < _cmbList.Count)
			{
				return _cmbList[partIndex].overlap;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected bool raise_DisallowCmbPriorVersionEvent(string value0)
		{
			return _disallowCmbPriorVersion?.Invoke(value0) ?? false;
		}

		public void ClearCumulativeEstimates()
		{
			_cumulativeBuildTime = 0.0;
			_cumulativePartVolume = 0.0;
			_cumulativeSupportVolume = 0.0;
		}

		/// <summary>
		/// The box starts at ±60 in X and Y and ±100000 in Z. With no parts it stays inverted, with
		/// each minimum above its maximum.
		/// </summary>
		public void PackBoundingBox(double[,] box)
		{
			box[0, 0] = 60.0;
			box[1, 0] = -60.0;
			box[0, 1] = 60.0;
			box[1, 1] = -60.0;
			box[0, 2] = 100000.0;
			box[1, 2] = -100000.0;
			for (int i = 0; i < _cmbList.Count; i++)
			{
				CmbInfo cmbInfo = _cmbList[i];
				if (cmbInfo.footprintBbox[0, 0] < box[0, 0])
				{
					box[0, 0] = cmbInfo.footprintBbox[0, 0];
				}
				if (cmbInfo.footprintBbox[1, 0] > box[1, 0])
				{
					box[1, 0] = cmbInfo.footprintBbox[1, 0];
				}
				if (cmbInfo.footprintBbox[0, 1] < box[0, 1])
				{
					box[0, 1] = cmbInfo.footprintBbox[0, 1];
				}
				if (cmbInfo.footprintBbox[1, 1] > box[1, 1])
				{
					box[1, 1] = cmbInfo.footprintBbox[1, 1];
				}
				if (cmbInfo.footprintBbox[0, 2] < box[0, 2])
				{
					box[0, 2] = cmbInfo.footprintBbox[0, 2];
				}
				if (cmbInfo.footprintBbox[1, 2] > box[1, 2])
				{
					box[1, 2] = cmbInfo.footprintBbox[1, 2];
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool placeSacTowerFrontRight()
		{
			bool result = true;
			result = !_modelerInfo.ModelerType.Equals("kapaa");
			return result;
		}

		/// <summary>
		/// Tries the sacrificial tower first at the right edge of the tray, at the front or the
		/// back depending on the printer type. Next it tries just beyond the right edge, checking
		/// the envelope only when shifting is off. Failing both, it goes at the right edge without
		/// any checks.
		/// </summary>
		public void positionSacrificialTower(double[,] box)
		{
			double[,] array = new double[2, 3];
			double[,] array2 = new double[2, 3];
			PackBoundingBox(array2);
			double num = box[1, 0] - box[0, 0];
			double num2 = box[1, 1] - box[0, 1];
			array[0, 0] = array2[1, 0] - num;
			if (!_modelerInfo.ModelerType.Equals("kapaa"))
			{
				array[0, 1] = array2[0, 1];
			}
			else
			{
				array[0, 1] = array2[1, 1] - num2;
			}
			array[0, 2] = box[0, 2];
			array[1, 0] = array[0, 0] + num;
			array[1, 1] = array[0, 1] + num2;
			array[1, 2] = box[1, 2];
			if (jobFits(array, _cmbList, checkOverlap: true, checkEnvelope: true) == PackErrorCode.Success)
			{
				BBox.CopyBox(box, array);
				return;
			}
			array[0, 0] = array2[1, 0] + _gutterX + 0.005;
			array[1, 0] = array[0, 0] + num;
			if (jobFits(array, _cmbList, checkOverlap: true, checkEnvelope: !_shift) == PackErrorCode.Success)
			{
				BBox.CopyBox(box, array);
				return;
			}
			array[0, 0] = array2[1, 0] - num;
			array[1, 0] = array2[1, 0];
			BBox.CopyBox(box, array);
		}

		public void SetSacPartParamsCB(SacPartParamDelegate cb)
		{
			_sacPartCB = cb;
		}

		public void ImportSubjects(ArrayList subjects)
		{
			foreach (object subject in subjects)
			{
				if (subject.GetType().ToString().Equals("commonnet.ModelerInfo"))
				{
					_modelerInfo = (ModelerInfo)subject;
				}
			}
		}

		/// <summary>
		/// Finds a free spot for a part whose size comes from bbox and writes the chosen position
		/// back into bbox; returns false and leaves bbox unchanged when nothing fits. In
		/// unrestricted mode parts are only staggered diagonally and overlap is not checked;
		/// otherwise candidate corners next to each placed part are tried and the one
		/// BBox.DistCompare sorts first wins.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool findJobLocation(int id, double[,] bbox, List<CmbInfo> jobList)
		{
			double[,] array = new double[2, 3];
			double num = bbox[1, 0] - bbox[0, 0];
			double num2 = bbox[1, 1] - bbox[0, 1];
			array[0, 0] = 0.001;
			array[0, 1] = 0.001;
			array[0, 2] = bbox[0, 2];
			array[1, 0] = array[0, 0] + num;
			array[1, 1] = array[0, 1] + num2;
			array[1, 2] = bbox[1, 2];
			if (_unrestrictedPack)
			{
				// Each unrestricted placement starts one unit further along the diagonal than the
				// last. For example, after three parts the stagger is 3.0, so a 2 by 2 part is
				// tried at (3,3)-(5,5).
				array[0, 0] = _initialPackStagger;
				array[1, 0] = array[0, 0] + num;
				array[0, 1] = _initialPackStagger;
				array[1, 1] = array[0, 1] + num2;
				if (jobFits(array, jobList, checkOverlap: false) != PackErrorCode.Success)
				{
					// When the stagger runs past the envelope it wraps back to 0.001 and the same
					// spot is tried once more; if even that fails the part is rejected.
					_initialPackStagger = 0.001;
					array[0, 0] = 0.001;
					array[1, 0] = array[0, 0] + num;
					array[0, 1] = _initialPackStagger;
					array[1, 1] = array[0, 1] + num2;
					if (jobFits(array, jobList, checkOverlap: false) != PackErrorCode.Success)
					{
						return false;
					}
				}
				BBox.CopyBox(bbox, array);
				// The increment happens only after a successful placement, so a rejected part does
				// not push later parts along.
				_initialPackStagger += 1.0;
				return true;
			}
			if (jobList.Count == 0)
			{
				// The first part of a restricted pack goes at the origin, since there is nothing
				// to place it next to.
				array[0, 0] = 0.0;
				array[0, 1] = 0.0;
				array[1, 0] = num + 0.0;
				array[1, 1] = num2 + 0.0;
				if (jobFits(array, jobList, checkOverlap: true, checkEnvelope: true) == PackErrorCode.Success)
				{
					BBox.CopyBox(bbox, array);
					return true;
				}
				return false;
			}
			// Each placed part yields seven candidate origins, so the array is sized at seven
			// times the part count. It is sized from _cmbList rather than jobList, so jobList must
			// not hold more entries than _cmbList or the writes run past the end.
			PointF[] array2 = new PointF[_cmbList.Count * 7];
			int num3 = 0;
			for (int i = 0; i < jobList.Count; i++)
			{
				CmbInfo cmbInfo = jobList[i];
				array2[num3++] = new PointF(0f, 0f);
				// Candidates lie to the right of, above, or on an axis beside each placed part.
				// The extra 0.005 past the gutter keeps the candidate just clear of the strict
				// less-than test in jobsOverlap.
				array2[num3++] = new PointF((float)(cmbInfo.footprintBbox[1, 0] + _gutterX + 0.005), (float)(cmbInfo.footprintBbox[0, 1] + 0.0));
				array2[num3++] = new PointF((float)(cmbInfo.footprintBbox[0, 0] + 0.0), (float)(cmbInfo.footprintBbox[1, 1] + _gutterY + 0.005));
				array2[num3++] = new PointF((float)(cmbInfo.footprintBbox[1, 0] + _gutterX + 0.005), 0f);
				array2[num3++] = new PointF(0f, (float)(cmbInfo.footprintBbox[1, 1] + _gutterY + 0.005));
				array2[num3++] = new PointF(0f, (float)(cmbInfo.footprintBbox[0, 1] + _gutterY + 0.005));
				array2[num3++] = new PointF((float)(cmbInfo.footprintBbox[0, 0] + _gutterX + 0.005), 0f);
			}
			List<BBox> list = new List<BBox>(num3);
			for (int j = 0; j < num3; j++)
			{
				double[,] array4 = new double[2, 3];
				array4[0, 0] = array2[j].X;
				array4[0, 1] = array2[j].Y;
				array4[0, 2] = bbox[0, 2];
				array4[1, 0] = array4[0, 0] + num;
				array4[1, 1] = array4[0, 1] + num2;
				array4[1, 2] = bbox[1, 2];
				if (jobFits(array4, jobList, checkOverlap: true) == PackErrorCode.Success)
				{
					list.Add(new BBox(id, array4));
				}
			}
			if (list.Count == 0)
			{
				return false;
			}
			// Only candidates that pass both the envelope and the overlap checks are kept, and the
			// sort picks one of them to use.
			list.Sort(BBox.DistCompare);
			BBox.CopyBox(bbox, list[0].Box);
			return true;
		}

		/// <summary>
		/// Two boxes count as overlapping when they come within the gutter of each other on both
		/// axes, so parts that only touch across a gap smaller than the gutter are still rejected.
		/// The comparisons are strict, so a gap of exactly the gutter is allowed.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool jobsOverlap(double[,] bbox, CmbInfo jobInfo)
		{
			bool result = false;
			double num = bbox[0, 0];
			double num2 = bbox[0, 1];
			double num3 = bbox[1, 0];
			double num4 = bbox[1, 1];
			if (num < jobInfo.footprintBbox[1, 0] + _gutterX && jobInfo.footprintBbox[0, 0] < _gutterX + num3 && num2 < jobInfo.footprintBbox[1, 1] + _gutterY && jobInfo.footprintBbox[0, 1] < _gutterY + num4)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Checks one part against the connected printer and against the tray's existing settings,
		/// stopping at the first failure. Without both a printer name and an address the part is
		/// always rejected as an incompatible modeler.
		/// </summary>
		private PackCompatInfo isModelCompatible(CmbInfo cmbOut)
		{
			PackCompatInfo packCompatInfo = new PackCompatInfo();
			StringBuilder stringBuilder = new StringBuilder(200);
			string text2 = cmbOut.machineType.ToString();
			if (_modelerInfo.ModelerName.Length != 0 && _modelerInfo.ModelerIP.Length != 0)
			{
				// A machine-type mismatch can be excused by three option flags or by the VT2
				// compatibility table. Each later test runs only while the status is still a
				// failure, so the first rule that matches wins.
				if (!string.Equals(_modelerInfo.ModelerType, cmbOut.machineType.ToString()))
				{
					packCompatInfo.PackStatus = PackErrorCode.IncompatibleModeler;
					if (_rndOptions != null && _rndOptions.AllowTClassDownload && Module1.isModelerTNotVT2ClassChar(_modelerInfo.ModelerType) && Module1.isModelerTNotVT2ClassChar(text2))
					{
						packCompatInfo.TypeMismatchAllowed = true;
						packCompatInfo.PackStatus = PackErrorCode.Success;
					}
					if (packCompatInfo.PackStatus != PackErrorCode.Success && _rndOptions != null && _rndOptions.AllowTClassPMDAcroSharing && ((Module1.isModelerTNotVT2ClassChar(_modelerInfo.ModelerType) && Module1.isModelerVT2ClassChar(text2)) || (Module1.isModelerVT2ClassChar(_modelerInfo.ModelerType) && Module1.isModelerTNotVT2ClassChar(text2))))
					{
						packCompatInfo.TypeMismatchAllowed = true;
						packCompatInfo.PackStatus = PackErrorCode.Success;
					}
					if (packCompatInfo.PackStatus != PackErrorCode.Success && _rndOptions != null && _rndOptions.AllowVT2Sharing && Module1.isModelerVT2ClassChar(_modelerInfo.ModelerType) && Module1.isModelerVT2ClassChar(text2))
					{
						packCompatInfo.TypeMismatchAllowed = true;
						packCompatInfo.PackStatus = PackErrorCode.Success;
					}
					if (packCompatInfo.PackStatus != PackErrorCode.Success && Module1.isModelerVT2ClassChar(_modelerInfo.ModelerType) && Module1.isModelerVT2ClassChar(text2) && Module1.isCompatibleVT2ModelerChar(_modelerInfo.ModelerType, text2))
					{
						packCompatInfo.TypeMismatchAllowed = true;
						packCompatInfo.PackStatus = PackErrorCode.Success;
					}
					if (packCompatInfo.PackStatus != PackErrorCode.Success)
					{
						packCompatInfo.ModelerMismatch = true;
						packCompatInfo.ModelerPrereq = _modelerInfo.ModelerType;
						packCompatInfo.CMBActual = cmbOut.machineType.ToString();
					}
					// An excused type mismatch must still pass the printer's configuration query.
					// Any reply other than the five recognised words leaves the part accepted.
					if (packCompatInfo.PackStatus == PackErrorCode.Success && packCompatInfo.TypeMismatchAllowed)
					{
						// The layer height is formatted with three decimals in the invariant culture,
						// as the engine reads numbers.
						string query = $"isConfigurationAllowed {_modelerInfo.ModelerType} {cmbOut.partMaterial} {cmbOut.partTip} {cmbOut.supportMaterial} {cmbOut.supportTip} {cmbOut.sliceHeight.ToString("N3", CultureInfo.InvariantCulture)}";
						Module1.doInsightCmd(query, stringBuilder, stringBuilder.Capacity);
						if (stringBuilder.Length > 0)
						{
							if (stringBuilder.ToString().Equals("slice"))
							{
								packCompatInfo.PackStatus = PackErrorCode.IncompatibleLayerResolution;
								packCompatInfo.CMBMismatch = true;
								packCompatInfo.CMBPrereq = string.Empty;
								packCompatInfo.CMBActual = cmbOut.sliceHeight.ToString(CultureInfo.InvariantCulture);
							}
							else if (stringBuilder.ToString().Equals("model"))
							{
								packCompatInfo.PackStatus = PackErrorCode.IncompatiblePartMaterial;
								packCompatInfo.CMBMismatch = true;
								packCompatInfo.CMBPrereq = _modelerInfo.Materials;
								packCompatInfo.CMBActual = cmbOut.partMaterial.ToString();
							}
							else if (stringBuilder.ToString().Equals("support"))
							{
								packCompatInfo.PackStatus = PackErrorCode.IncompatibleSupportMaterial;
								packCompatInfo.CMBMismatch = true;
								packCompatInfo.CMBPrereq = string.Empty;
								packCompatInfo.CMBActual = cmbOut.supportMaterial.ToString();
							}
							else if (stringBuilder.ToString().Equals("modtip"))
							{
								packCompatInfo.PackStatus = PackErrorCode.IncompatiblePartTip;
								packCompatInfo.CMBMismatch = true;
								packCompatInfo.CMBPrereq = string.Empty;
								packCompatInfo.CMBActual = cmbOut.partTip.ToString();
							}
							else if (stringBuilder.ToString().Equals("suptip"))
							{
								packCompatInfo.PackStatus = PackErrorCode.IncompatibleSupportTip;
								packCompatInfo.CMBMismatch = true;
								packCompatInfo.CMBPrereq = string.Empty;
								packCompatInfo.CMBActual = cmbOut.supportTip.ToString();
							}
						}
					}
				}
				if (packCompatInfo.PackStatus == PackErrorCode.Success)
				{
					PackCompatInfo packCompatInfo2 = isCmbMaterialAllowed(cmbOut);
					if (packCompatInfo2.PackStatus != PackErrorCode.Success)
					{
						packCompatInfo = packCompatInfo2;
					}
				}
				// The part is moved to the origin before the envelope test, so this checks only
				// its size and not where it sits.
				if (packCompatInfo.PackStatus == PackErrorCode.Success)
				{
					double[,] array = new double[2, 3];
					array[0, 0] = 0.0;
					array[0, 1] = 0.0;
					array[1, 0] = cmbOut.boundingBox[1, 0] - cmbOut.boundingBox[0, 0];
					array[1, 1] = cmbOut.boundingBox[1, 1] - cmbOut.boundingBox[0, 1];
					if (envelopeCheck(array) != PackErrorCode.Success)
					{
						packCompatInfo.PackStatus = PackErrorCode.PartLargerThanEnvelope;
						packCompatInfo.CMBMismatch = true;
						packCompatInfo.CmbXSize = cmbOut.boundingBox[1, 0] - cmbOut.boundingBox[0, 0];
						packCompatInfo.CmbYSize = cmbOut.boundingBox[1, 1] - cmbOut.boundingBox[0, 1];
					}
				}
				if (packCompatInfo.PackStatus != PackErrorCode.Success)
				{
					return packCompatInfo;
				}
				// The first part sets the tray's material, tips, layer height and build mode;
				// every later part must match them. An empty build mode is stored as "none" so it
				// compares equal to what isBuildModeCompatible produces.
				if (_cmbList.Count == 0)
				{
					PackCompatInfo packCompatInfo3 = isBuildNumberOK(cmbOut);
					packCompatInfo.PriorVersionCMB = packCompatInfo3.PriorVersionCMB;
					if (packCompatInfo3.PackStatus == PackErrorCode.Success)
					{
						_packPartMaterial = cmbOut.partMaterial.ToString();
						_packPartTip = cmbOut.partTip.ToString();
						_packSupportMaterial = cmbOut.supportMaterial.ToString();
						_packSupportTip = cmbOut.supportTip.ToString();
						_packSliceHeight = cmbOut.sliceHeight;
						string text3 = cmbOut.buildMode.ToString();
						_packBuildMode = text3;
						if (text3.Equals(""))
						{
							_packBuildMode = "none";
						}
					}
					else
					{
						packCompatInfo = packCompatInfo3;
					}
				}
				else
				{
					// Layer heights are compared with a tolerance of 0.0001 so that floating-point
					// noise does not reject matching parts.
					if (packCompatInfo.PackStatus == PackErrorCode.Success && Math.Abs(_packSliceHeight - cmbOut.sliceHeight) > 0.0001)
					{
						packCompatInfo.PackStatus = PackErrorCode.IncompatibleLayerResolution;
						packCompatInfo.CMBMismatch = true;
						packCompatInfo.CMBPrereq = _packSliceHeight.ToString(CultureInfo.InvariantCulture);
						packCompatInfo.CMBActual = cmbOut.sliceHeight.ToString(CultureInfo.InvariantCulture);
					}
					if (packCompatInfo.PackStatus == PackErrorCode.Success && !string.Equals(_packPartMaterial, cmbOut.partMaterial.ToString()))
					{
						packCompatInfo.PackStatus = PackErrorCode.IncompatiblePartMaterial;
						packCompatInfo.CMBMismatch = true;
						packCompatInfo.CMBPrereq = _packPartMaterial;
						packCompatInfo.CMBActual = cmbOut.partMaterial.ToString();
					}
					if (packCompatInfo.PackStatus == PackErrorCode.Success && !string.Equals(_packSupportMaterial, cmbOut.supportMaterial.ToString()))
					{
						packCompatInfo.PackStatus = PackErrorCode.IncompatibleSupportMaterial;
						packCompatInfo.CMBMismatch = true;
						packCompatInfo.CMBPrereq = _packSupportMaterial;
						packCompatInfo.CMBActual = cmbOut.supportMaterial.ToString();
					}
					if (packCompatInfo.PackStatus == PackErrorCode.Success && !string.Equals(_packPartTip, cmbOut.partTip.ToString()))
					{
						packCompatInfo.PackStatus = PackErrorCode.IncompatiblePartTip;
						packCompatInfo.CMBMismatch = true;
						packCompatInfo.CMBPrereq = _packPartTip;
						packCompatInfo.CMBActual = cmbOut.partTip.ToString();
					}
					if (packCompatInfo.PackStatus == PackErrorCode.Success && !string.Equals(_packSupportTip, cmbOut.supportTip.ToString()))
					{
						packCompatInfo.PackStatus = PackErrorCode.IncompatibleSupportTip;
						packCompatInfo.CMBMismatch = true;
						packCompatInfo.CMBPrereq = _packSupportTip;
						packCompatInfo.CMBActual = cmbOut.supportTip.ToString();
					}
					if (packCompatInfo.PackStatus == PackErrorCode.Success && !isBuildModeCompatible(cmbOut.buildMode.ToString()))
					{
						packCompatInfo.PackStatus = PackErrorCode.IncompatibleBuildMode;
						packCompatInfo.CMBMismatch = true;
						packCompatInfo.CMBPrereq = _packBuildMode;
						packCompatInfo.CMBActual = cmbOut.buildMode.ToString();
					}
					// Once the tray is set, later parts face the software-version check only in
					// restricted mode. The first part always faces it.
					if (packCompatInfo.PackStatus == PackErrorCode.Success && !_unrestrictedPack)
					{
						PackCompatInfo packCompatInfo4 = isBuildNumberOK(cmbOut);
						packCompatInfo.PriorVersionCMB = packCompatInfo4.PriorVersionCMB;
						if (packCompatInfo4.PackStatus != PackErrorCode.Success)
						{
							packCompatInfo = packCompatInfo4;
						}
					}
				}
				return packCompatInfo;
			}
			packCompatInfo.PackStatus = PackErrorCode.IncompatibleModeler;
			packCompatInfo.ModelerMismatch = true;
			packCompatInfo.ModelerPrereq = "";
			packCompatInfo.CMBActual = cmbOut.machineType.ToString();
			return packCompatInfo;
		}

		/// <summary>
		/// The material check applies only to VT2-class printers that report a non-empty material
		/// list; every other printer accepts any material.
		/// </summary>
		private PackCompatInfo isCmbMaterialAllowed(CmbInfo cmbIn)
		{
			PackCompatInfo packCompatInfo = new PackCompatInfo();
			char[] separator = new char[1] { ' ' };
			string[] array = _modelerInfo.Materials.Split(separator);
			int num;
			if (Module1.isModelerVT2ClassChar(_modelerInfo.ModelerType) && ((num = array.Length) > 1 || (num == 1 && array[0].Length > 0)))
			{
				packCompatInfo.PackStatus = PackErrorCode.UnavailableMaterial;
				string text = cmbIn.partMaterial.ToString();
				// Two part-material names are first mapped to the names the printer lists. If the
				// mapped name is not found, the raw name is tried as well, so either spelling is
				// accepted. Matching ignores case.
				if (text.Equals("ULTM-BLK"))
				{
					text = "ULT9085";
				}
				else if (text.Equals("NYL12"))
				{
					text = "NYLON";
				}
				for (int i = 0; i < array.Length; i++)
				{
					if (string.Equals(array[i], text, StringComparison.InvariantCultureIgnoreCase))
					{
						packCompatInfo.PackStatus = PackErrorCode.Success;
						break;
					}
				}
				if (packCompatInfo.PackStatus == PackErrorCode.UnavailableMaterial)
				{
					text = cmbIn.partMaterial.ToString();
					for (int i = 0; i < array.Length; i++)
					{
						if (string.Equals(array[i], text, StringComparison.InvariantCultureIgnoreCase))
						{
							packCompatInfo.PackStatus = PackErrorCode.Success;
							break;
						}
					}
				}
				if (packCompatInfo.PackStatus != PackErrorCode.Success)
				{
					packCompatInfo.ModelerMismatch = true;
					packCompatInfo.ModelerPrereq = _modelerInfo.Materials;
					packCompatInfo.CMBActual = cmbIn.partMaterial.ToString();
				}
			}
			return packCompatInfo;
		}

		/// <summary>
		/// A part counts as a prior version when its build version string does not contain the
		/// entry assembly's revision number as a substring. For example, revision 12 matches a
		/// version containing "4120". Sacrificial parts are never checked.
		/// </summary>
		private PackCompatInfo isBuildNumberOK(CmbInfo cmbOut)
		{
			PackCompatInfo packCompatInfo = new PackCompatInfo();
			bool flag = false;
			Version version = Assembly.GetEntryAssembly().GetName().Version;
			int revision = version.Revision;
			string text = cmbOut.buildVersion.ToString();
			if (text.IndexOf(revision.ToString(CultureInfo.InvariantCulture)) < 0 && !cmbOut.sacrificePart)
			{
				string cmbSWVersion = cmbOut.buildVersion.ToString();
				DisallowCmbPriorVersionHandler disallowCmbPriorVersionHandler = _disallowCmbPriorVersion;
				if (disallowCmbPriorVersionHandler != null)
				{
					// A prior-version part is rejected only when a DisallowCmbPriorVersion handler
					// is attached and returns true; otherwise it is accepted with PriorVersionCMB
					// set.
					flag = disallowCmbPriorVersionHandler(cmbSWVersion);
					if (flag)
					{
						packCompatInfo.PackStatus = PackErrorCode.PriorSWVersion;
						packCompatInfo.CMBMismatch = true;
						int num = revision;
						packCompatInfo.CMBPrereq = num.ToString();
						packCompatInfo.CMBActual = text;
						return packCompatInfo;
					}
				}
				packCompatInfo.PriorVersionCMB = true;
			}
			return packCompatInfo;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool isBuildModeCompatible(string buildMode)
		{
			bool flag = true;
			string text = ((!buildMode.Equals("")) ? buildMode : "none");
			// Build modes need to match only on printers that accept a build mode; on others any
			// mode is compatible.
			if (Module1.modelerCanAcceptBuildModeChar(_modelerInfo.ModelerType))
			{
				flag = string.Equals(_packBuildMode, text);
			}
			return flag;
		}

		/// <summary>
		/// Moves every part by the same offset, either centring the group in the envelope or moving
		/// its lower-left corner to (0,0). The same move is applied to the envelope origin, and the
		/// cached pack list is discarded because the saved positions are no longer current.
		/// </summary>
		private void shiftAll(string location)
		{
			// The group extents start from ±60, so all part coordinates are assumed to lie within
			// that range.
			double x = 60.0;
			double y = 60.0;
			double num = -60.0;
			double num2 = -60.0;
			for (int i = 0; i < _cmbList.Count; i++)
			{
				CmbInfo cmbInfo = _cmbList[i];
				double num3 = cmbInfo.footprintBbox[1, 0] - cmbInfo.footprintBbox[0, 0];
				double num4 = cmbInfo.footprintBbox[1, 1] - cmbInfo.footprintBbox[0, 1];
				double num5 = cmbInfo.footprintBbox[0, 0];
				double num6 = cmbInfo.footprintBbox[0, 1];
				if (num5 < x)
				{
					x = num5;
				}
				double num7 = num5 + num3;
				if (num7 > num)
				{
					num = num7;
				}
				if (num6 < y)
				{
					y = num6;
				}
				double num8 = num6 + num4;
				if (num8 > num2)
				{
					num2 = num8;
				}
			}
			double num9;
			double num10;
			if (string.Compare(location, "center") == 0)
			{
				// Centring example: with a 10.3 envelope and parts spanning x from 1 to 5, the
				// shift is (10.3 - 4) * 0.5 - 1 = 2.15, so the parts then span 3.15 to 7.15.
				num9 = (_envelopeWidth - (num - x)) * 0.5 - x;
				// On horizontal-class printers Y is moved to the bottom instead of being centred.
				num10 = ((!Module1.isModelerHorizontalClassChar(_modelerInfo.ModelerType)) ? ((_envelopeHeight - (num2 - y)) * 0.5 - y) : (0.0 - y));
			}
			else
			{
				num9 = 0.0 - x;
				num10 = 0.0 - y;
			}
			for (int j = 0; j < _cmbList.Count; j++)
			{
				CmbInfo cmbInfo2 = _cmbList[j];
				cmbInfo2.footprintBbox[0, 0] += num9;
				cmbInfo2.footprintBbox[1, 0] += num9;
				cmbInfo2.footprintBbox[0, 1] += num10;
				cmbInfo2.footprintBbox[1, 1] += num10;
			}
			if (_cmbList.Count > 0)
			{
				double num11 = 0.0 - num10;
				double num12 = 0.0 - num9;
				// The envelope origin is moved by the negated offsets, given in X then Y order.
				Module1.doSpdqCmd($"MoveEnvelopeOrigin {num12.ToString(CultureInfo.InvariantCulture)} {num11.ToString(CultureInfo.InvariantCulture)}", null, 0);
			}
			if (File.Exists(_oldPackList))
			{
				File.Delete(_oldPackList);
			}
			_oldPackList = "";
		}

		/// <summary>
		/// Writes one line for each part, in the form: {path} x y angle shiftX shiftY. All numbers
		/// use the invariant culture. CreateNew fails if the file already exists, so callers delete
		/// the old list first. If the file cannot be created, nothing is written and no error
		/// reaches the caller.
		/// </summary>
		private void savePackList(string packListName, [MarshalAs(UnmanagedType.U1)] bool excludeSacTower)
		{
			FileStream fileStream = null;
			try
			{
				fileStream = new FileStream(packListName, FileMode.CreateNew);
			}
			catch (Exception ex)
			{
				Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.savePackList creating FileStream, [{0}]", ex.ToString()));
				return;
			}
			StreamWriter streamWriter = new StreamWriter(fileStream);
			for (int i = 0; i < _cmbList.Count; i++)
			{
				CmbInfo cmbInfo = _cmbList[i];
				if (cmbInfo.sacrificePart && excludeSacTower)
				{
					continue;
				}
				StringBuilder stringBuilder = new StringBuilder();
				double num = cmbInfo.footprintBbox[0, 0];
				double num2 = cmbInfo.footprintBbox[0, 1];
				stringBuilder.AppendFormat("{{{0}}} {1} {2} ", cmbInfo.fullPath, num.ToString(CultureInfo.InvariantCulture), num2.ToString(CultureInfo.InvariantCulture));
				float x = cmbInfo.shiftContours.X;
				float y = cmbInfo.shiftContours.Y;
				double rotateAngle = cmbInfo.rotateAngle;
				stringBuilder.AppendFormat("{0} {1} {2}", rotateAngle.ToString(CultureInfo.InvariantCulture), x.ToString(CultureInfo.InvariantCulture), y.ToString(CultureInfo.InvariantCulture));
				streamWriter.WriteLine(stringBuilder.ToString());
			}
			streamWriter.Close();
			fileStream.Close();
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
