/*
 * Keeps an ordered list of CmbInfo parts that make up one pack on a build envelope. It checks each
 * part against the target modeler and the envelope, places and shifts the part footprints, and
 * hands the pack to an external engine through Module1.doSpdqCmd and then to a modeler through
 * cmbUtil.sendCmb. Bounding boxes are double[2,3] arrays: row 0 holds the minimum corner, row 1
 * the maximum, and the columns are x, y and z. The pack's material, tips, layer height and build
 * mode come from the first accepted part, and later parts are compared against them. A pack is
 * written by savePackFile, named by findJobName and sent by sendToModeler; the list.pck path in
 * _oldPackList is shared so that an unchanged pack can reuse the job already written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using commonnet;

namespace PackMethods
{
	public partial class PackMethod : IDisposable
	{
		/// <summary>
		/// Receives a part's build version string and returns true to reject that part;
		/// isBuildNumberOK calls it only when the version does not contain the running program's
		/// revision number.
		/// </summary>
		public delegate bool DisallowCmbPriorVersionHandler(string cmbSWVersion);

		/// <summary>
		/// Describes the target modeler: type, name, IP, material list and supported CMB version.
		/// ImportSubjects replaces it; until then it is a freshly constructed ModelerInfo.
		/// </summary>
		private ModelerInfo _modelerInfo = new commonnet.ModelerInfo();

		/// <summary>
		/// The parts in the pack, in order. This order sets the line order of the pack list file
		/// and of the part ID string built in sendToModeler, and it is the index that every *At
		/// accessor uses.
		/// </summary>
		public List<CmbInfo> _cmbList = new List<CmbInfo>();

		/// <summary>
		/// RemovePart resets this to 1 once the last part is removed.
		/// </summary>
		private int _cmbSequenceNum = 1;

		/// <summary>
		/// Set from the packed job's own estimates by savePackFile, or as the sum of per-part
		/// estimates by RemovePart, and zeroed by ClearCumulativeEstimates.
		/// </summary>
		private double _cumulativeBuildTime;

		private double _cumulativePartVolume;

		private double _cumulativeSupportVolume;

		/// <summary>
		/// Clearance kept between footprints along x; jobsOverlap adds it to the sides of each box,
		/// and findJobLocation adds it plus 0.005 to its candidate corners. printerDimensions
		/// replaces the 0.25 default.
		/// </summary>
		private double _gutterX = 0.25;

		private double _gutterY = 0.25;

		/// <summary>
		/// Usable build area; printerDimensions replaces the 10.3 by 10.3 defaults, and
		/// envelopeCheck allows 1E-05 beyond the maximum before it reports a part out of the
		/// envelope.
		/// </summary>
		private double _envelopeHeight = 10.3;

		private double _envelopeWidth = 10.3;

		/// <summary>
		/// When true, findJobLocation staggers new parts along a diagonal instead of searching
		/// corners, jobFits tests overlap only when the caller asks for it, and isModelCompatible
		/// runs the build number check only for the first part.
		/// </summary>
		private bool _unrestrictedPack = true;

		/// <summary>
		/// When set, positionSacrificialTower tests its second tower position without the envelope
		/// check.
		/// </summary>
		private bool _shift;

		private bool _packAtCenter;

		private bool _postAddMergeNeeded;

		private bool _allowAutoRotate;

		private int _selectionSource;

		/// <summary>
		/// Offset of the next staggered placement in findJobLocation on both axes; it grows by 1.0
		/// after each placement. It is reset to 0 by autoCenterJob and when the list empties, and
		/// to 0.001 when the staggered spot no longer fits.
		/// </summary>
		private double _initialPackStagger;

		/// <summary>
		/// Path of the last job written by a real (not estimate-only) savePackFile; findJobName
		/// returns it again while the pack list and comment are unchanged.
		/// </summary>
		private string _alreadyPacked = "";

		/// <summary>
		/// Path of the list.pck written by savePackFile, or "" when there is none; deleting the
		/// file and clearing the path makes findJobName choose a fresh job name.
		/// </summary>
		private string _oldPackList = "";

		private string _packName = "";

		private string _cmbComment = "";

		/// <summary>
		/// Merge comment of the last real pack; reuse of _alreadyPacked also requires the new
		/// comment to equal this one.
		/// </summary>
		private string _lastCmbComment = "";

		/// <summary>
		/// Layer height taken from the first part; later parts must match it within 0.0001.
		/// </summary>
		private double _packSliceHeight = 0.01;

		/// <summary>
		/// Build mode of the first part, with an empty mode stored as "none" so that
		/// isBuildModeCompatible can compare it against a normalized value.
		/// </summary>
		private string _packBuildMode = "";

		private string _packPartMaterial = "";

		private string _packPartTip = "";

		private string _packSupportMaterial = "";

		private string _packSupportTip = "";

		/// <summary>
		/// Optional flags that relax the machine type match in isModelCompatible; while this is
		/// null, only the VT2 compatibility rule can allow a type mismatch.
		/// </summary>
		private RandDOptions _rndOptions;

		/// <summary>
		/// Set by SetSacPartParamsCB; sendToModeler asks it for the tower settings and uses false,
		/// 0 and false when it is null.
		/// </summary>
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
			set
			{
				_unrestrictedPack = value;
			}
		}

		public bool Shift
		{
			get
			{
				return _shift;
			}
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
			get
			{
				return _postAddMergeNeeded;
			}
			set
			{
				_postAddMergeNeeded = value;
			}
		}

		public bool AllowAutoRotate
		{
			get
			{
				return _allowAutoRotate;
			}
			set
			{
				_allowAutoRotate = value;
			}
		}

		/// <summary>
		/// The add and remove accessors are Synchronized, so they lock on this instance and
		/// concurrent subscribers cannot lose each other's handlers while Delegate.Combine or
		/// Delegate.Remove rebuilds the list.
		/// </summary>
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
		/// Reads the named file into a CmbInfo and passes it to addModelToGrid only if it loaded
		/// cleanly; a read failure becomes ReadCMBFailed and a newer file format becomes
		/// FutureCMBVersion.
		/// </summary>
		public PackCompatInfo AddModelToPack(string cmbname, string originalName, int partID)
		{
			PackCompatInfo packCompatInfo = new PackCompatInfo();
			_postAddMergeNeeded = false;
			// An empty name is rejected before any file is read.
			if (string.Compare(cmbname, "") == 0)
			{
				packCompatInfo.PackStatus = PackErrorCode.MissingCmb;
				return packCompatInfo;
			}
			CmbInfo cmbInfo = new CmbInfo(cmbname, deleteTempFile: true, partID)
			{
				originalPath = originalName
			};
			// Only the OK status reaches addModelToGrid; the other handled statuses become pack
			// error codes without adding the part.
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
			// The pack has changed, so the saved list file is discarded and the next findJobName
			// cannot reuse an older packed job.
			resetListPck();
			packCompatInfo.PackStatus = PackErrorCode.Success;
			return packCompatInfo;
		}

		/// <summary>
		/// Copies the part and removes surrounding braces from its pack string, for example "{a b}"
		/// becomes "a b". TrimStart and TrimEnd remove every leading and trailing brace, so "{{x}}"
		/// becomes "x". The saved list file is also discarded.
		/// </summary>
		public CmbInfo DeepCopyCmb(CmbInfo info)
		{
			CmbInfo cmbInfo = new CmbInfo(info);
			string packString = cmbInfo.packString.ToString();
			if (packString.StartsWith("{") && packString.EndsWith("}"))
			{
				packString = packString.TrimStart('{');
				packString = packString.TrimEnd('}');
				cmbInfo.packString.Remove(0, cmbInfo.packString.Length);
				cmbInfo.packString.Append(packString);
			}
			if (File.Exists(_oldPackList))
			{
				File.Delete(_oldPackList);
			}
			_oldPackList = "";
			return cmbInfo;
		}

		/// <summary>
		/// Writes the pack list, asks the engine to pack it into jobName, and records the build
		/// time and volume estimates. With estimateOnly set, it only reads the estimates back from
		/// engine variables and leaves no reusable list file behind.
		/// </summary>
		public PackErrorCode savePackFile(string jobName, string mergeComment, bool estimateOnly, bool excludeSacTower, bool orderByMode)
		{
			PackErrorCode result = PackErrorCode.Success;
			string estimateOnlyText = (estimateOnly ? "true" : "false");
			string orderByModeText = (orderByMode ? "true" : "false");
			// An empty job name returns MissingCmb before anything is written.
			if (jobName.Length < 1)
			{
				return PackErrorCode.MissingCmb;
			}
			// If any part's file was rewritten after it was loaded, the saved footprints may no
			// longer match it, so nothing is packed.
			for (int i = 0; i < _cmbList.Count; i++)
			{
				if (System.IO.File.GetLastWriteTime(_cmbList[i].fullPath) != _cmbList[i].lastWriteTime)
				{
					return PackErrorCode.FileTimeModification;
				}
			}
			// The engine supplies its temporary directory; the list file goes there as list.pck.
			StringBuilder tempDir = new StringBuilder(512);
			Module1.doSpdqCmd("set ::tempFileDir", tempDir, tempDir.Capacity);
			Debug.WriteLine(string.Format("savePackFile() retrieved tmpFileDir as [{0}]", tempDir.ToString()));
			try
			{
				_oldPackList = Path.Combine(tempDir.ToString(), "list.pck");
			}
			catch (Exception ex)
			{
				Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.savePackFile, [{0}]", ex.ToString()));
				return PackErrorCode.PrintFailed;
			}
			// savePackList opens with FileMode.CreateNew, which fails if the file already exists,
			// so any earlier list is deleted first.
			if (File.Exists(_oldPackList))
			{
				File.Delete(_oldPackList);
			}
			try
			{
				savePackList(_oldPackList, excludeSacTower);
				StringBuilder packCommand = new StringBuilder();
				StringBuilder reply = new StringBuilder(200);
				// Arguments in order: list file, job name, comment, controller CMB version,
				// order-by-mode flag and estimate-only flag, with the booleans sent as "true" or
				// "false".
				packCommand.AppendFormat("packCmbs \"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\" {5}", _oldPackList, jobName, mergeComment.ToString(), _modelerInfo.ControllerCMBVersion, orderByModeText, estimateOnlyText);
				// Every backslash in the whole command, paths included, becomes a forward slash
				// before it is sent.
				packCommand.Replace('\\', '/');
				Module1.doSpdqCmd(packCommand.ToString(), reply, reply.Capacity);
				// An empty reply means the pack succeeded; only then are estimates updated.
				if (reply.Length == 0)
				{
					if (!estimateOnly)
					{
						result = PackErrorCode.Success;
						_lastCmbComment = mergeComment.ToString();
						// Reads the newly written job back to take its estimates, and remembers
						// the job and comment so that findJobName can reuse it while nothing
						// changes.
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
							// Each engine variable is parsed with the invariant culture. If one
							// parse fails, the remaining values keep their earlier contents and
							// the failure is only logged.
							reply.Clear();
							Module1.doSpdqCmd("set ::cumulativeBuildTime", reply, reply.Capacity);
							_cumulativeBuildTime = double.Parse(reply.ToString(), CultureInfo.InvariantCulture);
							reply.Clear();
							Module1.doSpdqCmd("set ::cmbModelAmount", reply, reply.Capacity);
							_cumulativePartVolume = double.Parse(reply.ToString(), CultureInfo.InvariantCulture);
							reply.Clear();
							Module1.doSpdqCmd("set ::cmbSupportAmount", reply, reply.Capacity);
							_cumulativeSupportVolume = double.Parse(reply.ToString(), CultureInfo.InvariantCulture);
							// An estimate-only run leaves no list file, so findJobName will not
							// treat the estimate as a reusable pack.
							File.Delete(_oldPackList);
						}
						catch (Exception ex)
						{
							Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.savePackFile reading estimates, [{0}]", ex.ToString()));
						}
					}
				}
			}
			catch (Exception ex)
			{
				// On any failure the partly written list is removed so that a later reuse
				// comparison does not see it.
				if (File.Exists(_oldPackList))
				{
					File.Delete(_oldPackList);
				}
				Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.savePackFile, [{0}]", ex.ToString()));
				return PackErrorCode.PrintFailed;
			}
			return result;
		}

		/// <summary>
		/// Returns Success when bbox can go into the pack. With checkEnvelope, bbox itself must lie
		/// within the envelope. Without it, only the overall size of the pack plus bbox must fit,
		/// wherever that box sits.
		/// </summary>
		public PackErrorCode jobFits(double[,] bbox, List<CmbInfo> jobList, bool checkOverlap, bool checkEnvelope)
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
				// The union of the current pack and bbox is moved to the origin so that only its
				// size is checked. For example, a pack spanning x 1..5 and a box at 6..9 give a
				// span of 1..9, which is tested as 0..8 against the envelope width.
				double[,] packBox = new double[2, 3];
				PackBoundingBox(packBox);
				if (bbox[0, 0] < packBox[0, 0])
				{
					packBox[0, 0] = bbox[0, 0];
				}
				if (bbox[0, 1] < packBox[0, 1])
				{
					packBox[0, 1] = bbox[0, 1];
				}
				if (bbox[1, 0] > packBox[1, 0])
				{
					packBox[1, 0] = bbox[1, 0];
				}
				if (bbox[1, 1] > packBox[1, 1])
				{
					packBox[1, 1] = bbox[1, 1];
				}
				packBox[1, 0] -= packBox[0, 0];
				packBox[1, 1] -= packBox[0, 1];
				packBox[0, 0] = 0.0;
				packBox[0, 1] = 0.0;
				if (envelopeCheck(packBox) != PackErrorCode.Success)
				{
					return PackErrorCode.OutOfEnvelope;
				}
			}
			// The overlap test runs when the pack is restricted or the caller asks for it, and the
			// first overlapping job returns PartDoesNotFit.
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

		public PackErrorCode jobFits(double[,] bbox, List<CmbInfo> jobList, bool checkOverlap)
		{
			return jobFits(bbox, jobList, checkOverlap, checkEnvelope: true);
		}

		/// <summary>
		/// Leaves the fit decision to the engine: it first sends the current envelope size in
		/// invariant format, then asks whether part id fits. Only the exact reply "cmbPackSuccess"
		/// counts as a fit.
		/// </summary>
		public PackErrorCode jobFits(int id)
		{
			StringBuilder envelopeCommand = new StringBuilder();
			StringBuilder envelopeReply = new StringBuilder(200);
			envelopeCommand.AppendFormat("SetEnvelopeSize {0} {1}", _envelopeWidth.ToString(CultureInfo.InvariantCulture), _envelopeHeight.ToString(CultureInfo.InvariantCulture));
			Module1.doSpdqCmd(envelopeCommand.ToString(), envelopeReply, envelopeReply.Capacity);
			StringBuilder fitsCommand = new StringBuilder();
			StringBuilder fitsReply = new StringBuilder(200);
			fitsCommand.AppendFormat("CmbFits {0}", id.ToString(CultureInfo.InvariantCulture));
			Module1.doSpdqCmd(fitsCommand.ToString(), fitsReply, fitsReply.Capacity);
			if (fitsReply.Length > 0 && fitsReply.ToString().Equals("cmbPackSuccess"))
			{
				return PackErrorCode.Success;
			}
			return PackErrorCode.PartDoesNotFit;
		}

		/// <summary>
		/// Runs the box check on the part's bounding box and, on failure, fills the size fields.
		/// For a min or max code, the offending coordinate itself is stored, such as the minimum x
		/// for EnvelopeMinX.
		/// </summary>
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

		/// <summary>
		/// Checks the sides in the order min x, max x, min y, max y and returns the first failure.
		/// With a width of 10.3, a maximum x of 10.300005 passes and 10.31 returns EnvelopeMaxX.
		/// Negative minimums fail with no tolerance.
		/// </summary>
		public PackErrorCode envelopeCheck(double[,] bbox)
		{
			double minX = bbox[0, 0];
			double minY = bbox[0, 1];
			double maxX = bbox[1, 0];
			double maxY = bbox[1, 1];
			if (minX < 0.0)
			{
				return PackErrorCode.EnvelopeMinX;
			}
			if (maxX > _envelopeWidth + 1E-05)
			{
				return PackErrorCode.EnvelopeMaxX;
			}
			if (minY < 0.0)
			{
				return PackErrorCode.EnvelopeMinY;
			}
			if (maxY > _envelopeHeight + 1E-05)
			{
				return PackErrorCode.EnvelopeMaxY;
			}
			return PackErrorCode.Success;
		}

		/// <summary>
		/// Centers the whole pack: the stagger is cleared and the flags are set so that shiftAll
		/// runs as a restricted, shifted pack. _unrestrictedPack is set to true afterwards,
		/// whatever it was before the call.
		/// </summary>
		public void autoCenterJob()
		{
			_initialPackStagger = 0.0;
			_unrestrictedPack = false;
			_shift = true;
			shiftAll("center");
			_unrestrictedPack = true;
		}

		public void packAtCenter(bool center)
		{
			_packAtCenter = center;
		}

		/// <summary>
		/// Clears every part's overlap flag and lets Module1.PackCmbOverlapAll fill one flag per
		/// model number. It returns the index of the last overlapping part, or -1 when none overlap
		/// or the list is empty.
		/// </summary>
		public int partsOverlap()
		{
			int result = -1;
			for (int i = 0; i < _cmbList.Count; i++)
			{
				_cmbList[i].overlap = false;
			}
			int[] overlapFlags = new int[_cmbList.Count];
			int[] modelNumbers = new int[_cmbList.Count];
			for (int j = 0; j < modelNumbers.Length; j++)
			{
				modelNumbers[j] = _cmbList[j].modelNumber;
			}
			Module1.PackCmbOverlapAll(overlapFlags.Length, modelNumbers, overlapFlags);
			for (int k = 0; k < overlapFlags.Length; k++)
			{
				if (overlapFlags[k] != 0)
				{
					_cmbList[k].overlap = true;
					result = k;
				}
			}
			return result;
		}

		/// <summary>
		/// Decides whether the job must be merged rather than sent as is. An empty list needs no
		/// merge, and two or more parts always do. A single part needs a merge if it is rotated,
		/// has moved more than 0.005 from its node location on either axis, has a negative
		/// footprint minimum, or has a newer CMB version than the modeler supports, for example
		/// minor version 3 against 2 with equal major versions.
		/// </summary>
		public bool isMergeNeeded(PointF currentLocation)
		{
			bool mergeNeeded = false;
			if (_cmbList.Count < 1)
			{
				return false;
			}
			mergeNeeded = _cmbList.Count > 1;
			CmbInfo cmbInfo = _cmbList[0];
			if (_cmbList.Count == 1)
			{
				if (cmbInfo.rotateAngle != 0.0)
				{
					mergeNeeded = true;
				}
				double x = cmbInfo.nodeLocation.X;
				// The difference is cast to float before the comparison, so it is measured at
				// single precision.
				if (Math.Abs((float)(x - currentLocation.X)) > 0.005)
				{
					mergeNeeded = true;
				}
				double y = cmbInfo.nodeLocation.Y;
				if (Math.Abs((float)(y - currentLocation.Y)) > 0.005)
				{
					mergeNeeded = true;
				}
				if (cmbInfo.footprintBbox[0, 0] < 0.0 || cmbInfo.footprintBbox[0, 1] < 0.0)
				{
					mergeNeeded = true;
				}
				if (cmbInfo.majorVersion > _modelerInfo.CMBMajorVersion || (cmbInfo.majorVersion == _modelerInfo.CMBMajorVersion && cmbInfo.minorVersion > _modelerInfo.CMBMinorVersion))
				{
					mergeNeeded = true;
				}
			}
			return mergeNeeded;
		}

		/// <summary>
		/// Picks the file to send. With needPack, it reuses the last packed job if the engine
		/// reports the old and new list files identical and the comment is unchanged; otherwise it
		/// falls back to pack.cmb.gz in the temp directory. Without needPack, it returns the first
		/// part's own file, which requires at least one part. Backslashes become forward slashes in
		/// the result.
		/// </summary>
		public string findJobName(bool needPack, string mergeComment)
		{
			StringBuilder tempDir = new StringBuilder(512);
			Module1.doSpdqCmd("set ::tempFileDir", tempDir, tempDir.Capacity);
			StringBuilder jobName = new StringBuilder();
			jobName.Append("");
			if (needPack)
			{
				if (File.Exists(_oldPackList))
				{
					// The current pack is written to a second list so that the engine can compare
					// it with the list used for the last pack.
					string newPackList = System.IO.Path.Combine(tempDir.ToString(), "newList.pck");
					savePackList(newPackList, excludeSacTower: false);
					StringBuilder reply = new StringBuilder(200);
					StringBuilder compareCommand = new StringBuilder();
					// Both paths are wrapped in braces inside the command, and the doubled braces
					// in the format string produce literal braces.
					compareCommand.AppendFormat("areFilesIdentical {{{0}}} {{{1}}}", _oldPackList, newPackList);
					compareCommand.Replace('\\', '/');
					Module1.doSpdqCmd(compareCommand.ToString(), reply, reply.Capacity);
					if (reply.ToString().IndexOf("true") != -1 && string.Equals(_lastCmbComment, mergeComment.ToString()))
					{
						jobName.Append(_alreadyPacked);
					}
					else
					{
						// When the earlier packed job is not reused and it sits in the temp
						// directory, it is deleted before a new name is chosen.
						StringBuilder packedDir = new StringBuilder();
						packedDir.Append(Path.GetDirectoryName(_alreadyPacked));
						packedDir.Replace('\\', '/');
						if (string.Equals(packedDir.ToString(), tempDir.ToString()))
						{
							File.Delete(_alreadyPacked);
						}
						jobName.Append("");
					}
					File.Delete(newPackList);
				}
				if (jobName.Length <= 1)
				{
					try
					{
						jobName.Append(System.IO.Path.Combine(tempDir.ToString(), "pack.cmb.gz"));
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
				jobName.Append(_cmbList[0].fullPath);
			}
			jobName.Replace('\\', '/');
			return jobName.ToString();
		}

		/// <summary>
		/// Sends a job to the modeler at modelerIP under the engine's user name and _packName. The
		/// job's bounding box must pass envelopeCheck first. Send results map to UnableToConnect,
		/// UserCancel or PrintFailed, and on success the pack settings, estimates and part IDs are
		/// passed to MSTrace.Dbg2.
		/// </summary>
		public PackCompatInfo sendToModeler(bool immediateBuild, string jobName, string modelerIP)
		{
			StringBuilder userName = new StringBuilder(512);
			Module1.doSpdqCmd("set ::userName", userName, userName.Capacity);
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
			// The connection is established before any copy or send.
			Module1.doSpdqCmd("establishConnection", null, 0);
			bool copied = false;
			string tempCopy = "";
			// A path containing an apostrophe or tilde is copied to an engine-chosen temp name,
			// with ".gz" widened to ".cmb.gz", and the copy is sent instead. If no name comes back
			// or the copy fails, the original path is sent.
			if (Regex.IsMatch(jobName, "['~']+"))
			{
				string extension = System.IO.Path.GetExtension(jobName).ToLower();
				if (extension.Equals(".gz"))
				{
					extension = ".cmb.gz";
				}
				StringBuilder tempName = new StringBuilder(512);
				Module1.doSpdqCmd($"tempFilename [file join [set ::tempFileDir] pack{extension}]", tempName, tempName.Capacity);
				tempCopy = tempName.ToString();
				if (!tempCopy.Equals(""))
				{
					try
					{
						System.IO.File.Copy(jobName, tempCopy);
						jobName = tempCopy;
						copied = true;
					}
					catch (Exception ex)
					{
						Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.sendToModeler doing file copy, [{0}]", ex.ToString()));
					}
				}
			}
			CmbSendStatus cmbSendStatus = cmbUtil.sendCmb(modelerIP, jobName, userName.ToString(), _packName, immediateBuild);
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
				// Part IDs are joined with commas, and negative IDs are written as "I" plus their
				// magnitude, so the IDs -7 and 12 give "I7,12".
				StringBuilder partIDs = new StringBuilder();
				for (int i = 0; i < _cmbList.Count; i++)
				{
					int partID = _cmbList[i].partID;
					if (partID < 0)
					{
						partIDs.AppendFormat("I{0}", (-partID).ToString());
					}
					else
					{
						partIDs.Append(partID.ToString());
					}
					if (i < _cmbList.Count - 1)
					{
						partIDs.Append(",");
					}
				}
				bool useSacTower = false;
				bool fullHeightTower = false;
				double towerHeight = 0.0;
				if (_sacPartCB != null)
				{
					// The callback fills the three tower values by reference; without it they stay
					// false, 0 and false.
					_sacPartCB(ref useSacTower, ref towerHeight, ref fullHeightTower);
				}
				ModelServerTypes.MSTrace.Dbg2(commonnet.DuluthUtil.StrataDatadir, cmbInfo.machineType.ToString(), cmbInfo.partMaterial.ToString(), cmbInfo.partTip.ToString(), cmbInfo.supportMaterial.ToString(), cmbInfo.supportTip.ToString(), cmbInfo.sliceHeight, cmbInfo.boundingBox, cmbInfo.timeEstimate, cmbInfo.partVolume, cmbInfo.supportVolume, partIDs.ToString(), useSacTower, towerHeight, fullHeightTower);
			}
			// The temp copy is removed whatever the send result was; a failed delete is only
			// logged.
			if (copied)
			{
				try
				{
					System.IO.File.Delete(tempCopy);
				}
				catch (Exception ex)
				{
					Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.sendToModeler doing file delete, [{0}]", ex.ToString()));
				}
			}
			return packCompatInfo;
		}

		public int PartCount()
		{
			return _cmbList.Count;
		}

		/// <summary>
		/// Removes the first part whose model number, written in invariant culture, equals
		/// partNumber exactly, and tells the engine to drop it too. The cumulative estimates are
		/// then rebuilt as plain sums over the remaining parts.
		/// </summary>
		public void RemovePart(string partNumber)
		{
			int count = _cmbList.Count;
			for (int i = 0; i < count; i++)
			{
				CmbInfo cmbInfo = _cmbList[i];
				if (string.Compare(cmbInfo.modelNumber.ToString(CultureInfo.InvariantCulture), partNumber) == 0)
				{
					_cmbList.RemoveAt(i);
					StringBuilder command = new StringBuilder();
					StringBuilder reply = new StringBuilder(200);
					command.AppendFormat("RemoveCmb \"{0}\"", cmbInfo.modelNumber.ToString(CultureInfo.InvariantCulture));
					Module1.doSpdqCmd(command.ToString(), reply, reply.Capacity);
					break;
				}
			}
			int remainingCount = _cmbList.Count;
			_cumulativeBuildTime = 0.0;
			_cumulativePartVolume = 0.0;
			_cumulativeSupportVolume = 0.0;
			for (int j = 0; j < remainingCount; j++)
			{
				CmbInfo cmbInfo = _cmbList[j];
				_cumulativeBuildTime = cmbInfo.timeEstimate + _cumulativeBuildTime;
				_cumulativePartVolume = cmbInfo.partVolume + _cumulativePartVolume;
				_cumulativeSupportVolume = cmbInfo.supportVolume + _cumulativeSupportVolume;
			}
			// With the pack empty, numbering and staggering start over from their initial values.
			if (_cmbList.Count == 0)
			{
				_cmbSequenceNum = 1;
				_initialPackStagger = 0.0;
			}
		}

		/// <summary>
		/// Uses a case-sensitive comparison of full paths, so the same file spelled with different
		/// letter case is not found.
		/// </summary>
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

		/// <summary>
		/// Checks every part's material in list order and returns the first failing result. With no
		/// parts, the fresh PackCompatInfo is returned unchanged.
		/// </summary>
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

		/// <summary>
		/// Note the parameter order: the height comes first and the width second.
		/// </summary>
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

		/// <summary>
		/// Moves one part to a new index, for example index 0 to 2 turns [A,B,C] into [B,C,A].
		/// Out-of-range or equal indexes leave the list unchanged.
		/// </summary>
		public void ReorderCmbList(int oldndx, int newndx)
		{
			if (oldndx >= 0 && _cmbList.Count > oldndx && newndx >= 0 && _cmbList.Count > newndx && oldndx != newndx)
			{
				CmbInfo item = _cmbList[oldndx];
				_cmbList.RemoveAt(oldndx);
				_cmbList.Insert(newndx, item);
			}
		}

		/// <summary>
		/// Returns 0 for an index outside the list.
		/// </summary>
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

		/// <summary>
		/// Returns "none" for an index outside the list, the same word used for an empty pack build
		/// mode.
		/// </summary>
		public string BuildModeAt(int partIndex)
		{
			string result = "none";
			if (partIndex >= 0 && partIndex < _cmbList.Count)
			{
				result = _cmbList[partIndex].buildMode.ToString();
			}
			return result;
		}

		/// <summary>
		/// Returns a copy, so the caller cannot move the part through it; an out-of-range index
		/// gives an all-zero box.
		/// </summary>
		public double[,] BBoxAt(int partIndex)
		{
			double[,] box = new double[2, 3];
			if (partIndex >= 0 && partIndex < _cmbList.Count)
			{
				BBox.CopyBox(box, _cmbList[partIndex].footprintBbox);
			}
			return box;
		}

		/// <summary>
		/// Copies into the part's existing footprint array instead of replacing it, so other
		/// holders of that array see the change.
		/// </summary>
		public void SetBBoxAt(int partIndex, double[,] boundingBox)
		{
			if (partIndex >= 0 && partIndex < _cmbList.Count)
			{
				BBox.CopyBox(_cmbList[partIndex].footprintBbox, boundingBox);
			}
		}

		/// <summary>
		/// Sets the location only while it is still (0,0), so the first location reported for a
		/// part is the one isMergeNeeded later compares against.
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

		/// <summary>
		/// Returns null when the index is outside the list.
		/// </summary>
		public List<PointF[]> rotatedContourListAt(int partIndex)
		{
			if (partIndex >= 0 && partIndex < _cmbList.Count)
			{
				return _cmbList[partIndex].rotatedContourList;
			}
			return null;
		}

		public bool overlapAt(int partIndex)
		{
			if (partIndex >= 0 && partIndex < _cmbList.Count)
			{
				return _cmbList[partIndex].overlap;
			}
			return false;
		}

		/// <summary>
		/// Returns false when no handler is subscribed; with several handlers, the last handler's
		/// return value is the result.
		/// </summary>
		protected bool raise_DisallowCmbPriorVersionEvent(string cmbSWVersion)
		{
			return _disallowCmbPriorVersion?.Invoke(cmbSWVersion) ?? false;
		}

		public void ClearCumulativeEstimates()
		{
			_cumulativeBuildTime = 0.0;
			_cumulativePartVolume = 0.0;
			_cumulativeSupportVolume = 0.0;
		}

		/// <summary>
		/// Fills box with the extent of all footprints. It starts from min values of 60 and 100000
		/// and max values of -60 and -100000, so an empty list leaves the minimum above the maximum
		/// on every axis.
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

		/// <summary>
		/// True for every modeler type except "kapaa".
		/// </summary>
		public bool placeSacTowerFrontRight()
		{
			return !_modelerInfo.ModelerType.Equals("kapaa");
		}

		/// <summary>
		/// Moves a tower box of the given size to the right side of the pack, with its minimum y at
		/// the pack's minimum y, or its maximum y at the pack's maximum y for "kapaa". For a pack
		/// ending at x 8 and a tower 1 wide, it first tries x 7..8 inside the pack's extent, then
		/// 8.255..9.255 past the gutter, and otherwise keeps 7..8 without any check.
		/// </summary>
		public void positionSacrificialTower(double[,] box)
		{
			double[,] towerBox = new double[2, 3];
			double[,] packBox = new double[2, 3];
			PackBoundingBox(packBox);
			double width = box[1, 0] - box[0, 0];
			double height = box[1, 1] - box[0, 1];
			towerBox[0, 0] = packBox[1, 0] - width;
			if (!_modelerInfo.ModelerType.Equals("kapaa"))
			{
				towerBox[0, 1] = packBox[0, 1];
			}
			else
			{
				towerBox[0, 1] = packBox[1, 1] - height;
			}
			towerBox[0, 2] = box[0, 2];
			towerBox[1, 0] = towerBox[0, 0] + width;
			towerBox[1, 1] = towerBox[0, 1] + height;
			towerBox[1, 2] = box[1, 2];
			if (jobFits(towerBox, _cmbList, checkOverlap: true, checkEnvelope: true) == PackErrorCode.Success)
			{
				BBox.CopyBox(box, towerBox);
				return;
			}
			towerBox[0, 0] = packBox[1, 0] + _gutterX + 0.005;
			towerBox[1, 0] = towerBox[0, 0] + width;
			if (jobFits(towerBox, _cmbList, checkOverlap: true, checkEnvelope: !_shift) == PackErrorCode.Success)
			{
				BBox.CopyBox(box, towerBox);
				return;
			}
			towerBox[0, 0] = packBox[1, 0] - width;
			towerBox[1, 0] = packBox[1, 0];
			BBox.CopyBox(box, towerBox);
		}

		public void SetSacPartParamsCB(SacPartParamDelegate cb)
		{
			_sacPartCB = cb;
		}

		/// <summary>
		/// Picks the ModelerInfo out of a mixed list by comparing full type names; if several are
		/// present, the last one wins.
		/// </summary>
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
		/// Finds a spot for bbox and writes it back into bbox, returning false when no spot fits.
		/// An unrestricted pack staggers diagonally. A restricted, empty pack puts the part at the
		/// origin. Otherwise each existing job gives seven candidate corners, the fitting
		/// candidates are ordered by BBox.DistCompare, and the first one is taken.
		/// </summary>
		private bool findJobLocation(int id, double[,] bbox, List<CmbInfo> jobList)
		{
			double[,] place = new double[2, 3];
			double width = bbox[1, 0] - bbox[0, 0];
			double height = bbox[1, 1] - bbox[0, 1];
			place[0, 0] = 0.001;
			place[0, 1] = 0.001;
			place[0, 2] = bbox[0, 2];
			place[1, 0] = place[0, 0] + width;
			place[1, 1] = place[0, 1] + height;
			place[1, 2] = bbox[1, 2];
			// The staggered spot is tried first; if it does not fit, the stagger restarts at 0.001
			// and that spot is tried once. The overlap check is skipped, so staggered parts may
			// overlap.
			if (_unrestrictedPack)
			{
				place[0, 0] = _initialPackStagger;
				place[1, 0] = place[0, 0] + width;
				place[0, 1] = _initialPackStagger;
				place[1, 1] = place[0, 1] + height;
				if (jobFits(place, jobList, checkOverlap: false) != PackErrorCode.Success)
				{
					_initialPackStagger = 0.001;
					place[0, 0] = 0.001;
					place[1, 0] = place[0, 0] + width;
					place[0, 1] = _initialPackStagger;
					place[1, 1] = place[0, 1] + height;
					if (jobFits(place, jobList, checkOverlap: false) != PackErrorCode.Success)
					{
						return false;
					}
				}
				BBox.CopyBox(bbox, place);
				_initialPackStagger += 1.0;
				return true;
			}
			if (jobList.Count == 0)
			{
				place[0, 0] = 0.0;
				place[0, 1] = 0.0;
				place[1, 0] = width + 0.0;
				place[1, 1] = height + 0.0;
				if (jobFits(place, jobList, checkOverlap: true, checkEnvelope: true) == PackErrorCode.Success)
				{
					BBox.CopyBox(bbox, place);
					return true;
				}
				return false;
			}
			// For a footprint spanning x 1..3 and y 0..2 with gutters of 0.25, the candidates
			// include the origin, (3.255, 0), (1, 2.255), (0, 2.255) and (1.255, 0).
			PointF[] corners = new PointF[_cmbList.Count * 7];
			int cornerCount = 0;
			for (int i = 0; i < jobList.Count; i++)
			{
				CmbInfo cmbInfo = jobList[i];
				corners[cornerCount++] = new PointF(0f, 0f);
				corners[cornerCount++] = new PointF((float)(cmbInfo.footprintBbox[1, 0] + _gutterX + 0.005), (float)(cmbInfo.footprintBbox[0, 1] + 0.0));
				corners[cornerCount++] = new PointF((float)(cmbInfo.footprintBbox[0, 0] + 0.0), (float)(cmbInfo.footprintBbox[1, 1] + _gutterY + 0.005));
				corners[cornerCount++] = new PointF((float)(cmbInfo.footprintBbox[1, 0] + _gutterX + 0.005), 0f);
				corners[cornerCount++] = new PointF(0f, (float)(cmbInfo.footprintBbox[1, 1] + _gutterY + 0.005));
				corners[cornerCount++] = new PointF(0f, (float)(cmbInfo.footprintBbox[0, 1] + _gutterY + 0.005));
				corners[cornerCount++] = new PointF((float)(cmbInfo.footprintBbox[0, 0] + _gutterX + 0.005), 0f);
			}
			List<BBox> candidates = new List<BBox>(cornerCount);
			for (int j = 0; j < cornerCount; j++)
			{
				double[,] candidateBox = new double[2, 3];
				candidateBox[0, 0] = corners[j].X;
				candidateBox[0, 1] = corners[j].Y;
				candidateBox[0, 2] = bbox[0, 2];
				candidateBox[1, 0] = candidateBox[0, 0] + width;
				candidateBox[1, 1] = candidateBox[0, 1] + height;
				candidateBox[1, 2] = bbox[1, 2];
				if (jobFits(candidateBox, jobList, checkOverlap: true) == PackErrorCode.Success)
				{
					candidates.Add(new BBox(id, candidateBox));
				}
			}
			if (candidates.Count == 0)
			{
				return false;
			}
			candidates.Sort(BBox.DistCompare);
			BBox.CopyBox(bbox, candidates[0].Box);
			return true;
		}

		/// <summary>
		/// Boxes overlap when they come within a gutter of each other on both axes. With a gutter
		/// of 0.25 and an existing footprint at x 0..2, a box starting at x 2.2 overlaps, while one
		/// starting at 2.3 does not, unless y clears as well.
		/// </summary>
		private bool jobsOverlap(double[,] bbox, CmbInfo jobInfo)
		{
			bool result = false;
			double minX = bbox[0, 0];
			double minY = bbox[0, 1];
			double maxX = bbox[1, 0];
			double maxY = bbox[1, 1];
			if (minX < jobInfo.footprintBbox[1, 0] + _gutterX && jobInfo.footprintBbox[0, 0] < _gutterX + maxX && minY < jobInfo.footprintBbox[1, 1] + _gutterY && jobInfo.footprintBbox[0, 1] < _gutterY + maxY)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Checks one part against the modeler and the current pack. It checks the machine type
		/// (with optional relaxations and an engine configuration query), the allowed materials,
		/// the size against the envelope, and then the settings of the pack. The first part sets
		/// those pack settings; every later part must match them. Without a modeler name and IP,
		/// the part is refused as IncompatibleModeler with an empty prerequisite.
		/// </summary>
		private PackCompatInfo isModelCompatible(CmbInfo cmbOut)
		{
			PackCompatInfo packCompatInfo = new PackCompatInfo();
			StringBuilder reply = new StringBuilder(200);
			string cmbType = cmbOut.machineType.ToString();
			if (_modelerInfo.ModelerName.Length != 0 && _modelerInfo.ModelerIP.Length != 0)
			{
				// A type mismatch fails unless one of four rules allows it; the rules are tried in
				// turn only while the status is still a failure.
				if (!string.Equals(_modelerInfo.ModelerType, cmbOut.machineType.ToString()))
				{
					packCompatInfo.PackStatus = PackErrorCode.IncompatibleModeler;
					if (_rndOptions != null && _rndOptions.AllowTClassDownload && Module1.isModelerTNotVT2ClassChar(_modelerInfo.ModelerType) && Module1.isModelerTNotVT2ClassChar(cmbType))
					{
						packCompatInfo.TypeMismatchAllowed = true;
						packCompatInfo.PackStatus = PackErrorCode.Success;
					}
					if (packCompatInfo.PackStatus != PackErrorCode.Success && _rndOptions != null && _rndOptions.AllowTClassPMDAcroSharing && ((Module1.isModelerTNotVT2ClassChar(_modelerInfo.ModelerType) && Module1.isModelerVT2ClassChar(cmbType)) || (Module1.isModelerVT2ClassChar(_modelerInfo.ModelerType) && Module1.isModelerTNotVT2ClassChar(cmbType))))
					{
						packCompatInfo.TypeMismatchAllowed = true;
						packCompatInfo.PackStatus = PackErrorCode.Success;
					}
					if (packCompatInfo.PackStatus != PackErrorCode.Success && _rndOptions != null && _rndOptions.AllowVT2Sharing && Module1.isModelerVT2ClassChar(_modelerInfo.ModelerType) && Module1.isModelerVT2ClassChar(cmbType))
					{
						packCompatInfo.TypeMismatchAllowed = true;
						packCompatInfo.PackStatus = PackErrorCode.Success;
					}
					if (packCompatInfo.PackStatus != PackErrorCode.Success && Module1.isModelerVT2ClassChar(_modelerInfo.ModelerType) && Module1.isModelerVT2ClassChar(cmbType) && Module1.isCompatibleVT2ModelerChar(_modelerInfo.ModelerType, cmbType))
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
					if (packCompatInfo.PackStatus == PackErrorCode.Success && packCompatInfo.TypeMismatchAllowed)
					{
						// The layer height is formatted with three decimals in the invariant culture,
						// as the engine reads numbers.
						string query = $"isConfigurationAllowed {_modelerInfo.ModelerType} {cmbOut.partMaterial} {cmbOut.partTip} {cmbOut.supportMaterial} {cmbOut.supportTip} {cmbOut.sliceHeight.ToString("N3", CultureInfo.InvariantCulture)}";
						Module1.doInsightCmd(query, reply, reply.Capacity);
						// An empty reply leaves the allowed mismatch in place; each named reply
						// marks which setting the modeler refuses.
						if (reply.Length > 0)
						{
							if (reply.ToString().Equals("slice"))
							{
								packCompatInfo.PackStatus = PackErrorCode.IncompatibleLayerResolution;
								packCompatInfo.CMBMismatch = true;
								packCompatInfo.CMBPrereq = string.Empty;
								packCompatInfo.CMBActual = cmbOut.sliceHeight.ToString(CultureInfo.InvariantCulture);
							}
							else if (reply.ToString().Equals("model"))
							{
								packCompatInfo.PackStatus = PackErrorCode.IncompatiblePartMaterial;
								packCompatInfo.CMBMismatch = true;
								packCompatInfo.CMBPrereq = _modelerInfo.Materials;
								packCompatInfo.CMBActual = cmbOut.partMaterial.ToString();
							}
							else if (reply.ToString().Equals("support"))
							{
								packCompatInfo.PackStatus = PackErrorCode.IncompatibleSupportMaterial;
								packCompatInfo.CMBMismatch = true;
								packCompatInfo.CMBPrereq = string.Empty;
								packCompatInfo.CMBActual = cmbOut.supportMaterial.ToString();
							}
							else if (reply.ToString().Equals("modtip"))
							{
								packCompatInfo.PackStatus = PackErrorCode.IncompatiblePartTip;
								packCompatInfo.CMBMismatch = true;
								packCompatInfo.CMBPrereq = string.Empty;
								packCompatInfo.CMBActual = cmbOut.partTip.ToString();
							}
							else if (reply.ToString().Equals("suptip"))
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
					PackCompatInfo materialInfo = isCmbMaterialAllowed(cmbOut);
					if (materialInfo.PackStatus != PackErrorCode.Success)
					{
						packCompatInfo = materialInfo;
					}
				}
				// Only the part's size is checked here, by moving its box to the origin, because
				// placement happens later.
				if (packCompatInfo.PackStatus == PackErrorCode.Success)
				{
					double[,] sizeBox = new double[2, 3];
					sizeBox[0, 0] = 0.0;
					sizeBox[0, 1] = 0.0;
					sizeBox[1, 0] = cmbOut.boundingBox[1, 0] - cmbOut.boundingBox[0, 0];
					sizeBox[1, 1] = cmbOut.boundingBox[1, 1] - cmbOut.boundingBox[0, 1];
					if (envelopeCheck(sizeBox) != PackErrorCode.Success)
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
				// The first part defines the settings of the pack, provided its build number is
				// accepted.
				if (_cmbList.Count == 0)
				{
					PackCompatInfo buildNumberInfo = isBuildNumberOK(cmbOut);
					packCompatInfo.PriorVersionCMB = buildNumberInfo.PriorVersionCMB;
					if (buildNumberInfo.PackStatus == PackErrorCode.Success)
					{
						_packPartMaterial = cmbOut.partMaterial.ToString();
						_packPartTip = cmbOut.partTip.ToString();
						_packSupportMaterial = cmbOut.supportMaterial.ToString();
						_packSupportTip = cmbOut.supportTip.ToString();
						_packSliceHeight = cmbOut.sliceHeight;
						string buildMode = cmbOut.buildMode.ToString();
						_packBuildMode = buildMode;
						if (buildMode.Equals(""))
						{
							_packBuildMode = "none";
						}
					}
					else
					{
						packCompatInfo = buildNumberInfo;
					}
				}
				else
				{
					// Later parts are compared in this order: layer height, part material, support
					// material, part tip, support tip and build mode. The first mismatch is
					// reported with the pack's value as the prerequisite.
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
					if (packCompatInfo.PackStatus == PackErrorCode.Success && !_unrestrictedPack)
					{
						PackCompatInfo buildNumberInfo = isBuildNumberOK(cmbOut);
						packCompatInfo.PriorVersionCMB = buildNumberInfo.PriorVersionCMB;
						if (buildNumberInfo.PackStatus != PackErrorCode.Success)
						{
							packCompatInfo = buildNumberInfo;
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
		/// Applies only to VT2-class modelers with a non-empty space-separated material list.
		/// Splitting an empty list yields a single empty entry, which skips the check. The name is
		/// first compared after mapping "ULTM-BLK" to "ULT9085" and "NYL12" to "NYLON", then
		/// unmapped, ignoring case both times.
		/// </summary>
		private PackCompatInfo isCmbMaterialAllowed(CmbInfo cmbIn)
		{
			PackCompatInfo packCompatInfo = new PackCompatInfo();
			char[] separator = new char[1] { ' ' };
			string[] materials = _modelerInfo.Materials.Split(separator);
			int count;
			if (Module1.isModelerVT2ClassChar(_modelerInfo.ModelerType) && ((count = materials.Length) > 1 || (count == 1 && materials[0].Length > 0)))
			{
				packCompatInfo.PackStatus = PackErrorCode.UnavailableMaterial;
				string material = cmbIn.partMaterial.ToString();
				if (material.Equals("ULTM-BLK"))
				{
					material = "ULT9085";
				}
				else if (material.Equals("NYL12"))
				{
					material = "NYLON";
				}
				for (int i = 0; i < materials.Length; i++)
				{
					if (string.Equals(materials[i], material, StringComparison.InvariantCultureIgnoreCase))
					{
						packCompatInfo.PackStatus = PackErrorCode.Success;
						break;
					}
				}
				if (packCompatInfo.PackStatus == PackErrorCode.UnavailableMaterial)
				{
					material = cmbIn.partMaterial.ToString();
					for (int i = 0; i < materials.Length; i++)
					{
						if (string.Equals(materials[i], material, StringComparison.InvariantCultureIgnoreCase))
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
		/// A part built by a different revision, found as a substring search for the entry
		/// assembly's revision number inside the part's build version, is flagged PriorVersionCMB
		/// unless a handler rejects it. Sacrificial parts skip the check. For example, revision 12
		/// also matches a build version containing 1234.
		/// </summary>
		private PackCompatInfo isBuildNumberOK(CmbInfo cmbOut)
		{
			PackCompatInfo packCompatInfo = new PackCompatInfo();
			bool disallow = false;
			Version version = Assembly.GetEntryAssembly().GetName().Version;
			int revision = version.Revision;
			string buildVersion = cmbOut.buildVersion.ToString();
			if (buildVersion.IndexOf(revision.ToString(CultureInfo.InvariantCulture)) < 0 && !cmbOut.sacrificePart)
			{
				DisallowCmbPriorVersionHandler disallowCmbPriorVersionHandler = _disallowCmbPriorVersion;
				if (disallowCmbPriorVersionHandler != null)
				{
					disallow = disallowCmbPriorVersionHandler(buildVersion);
					if (disallow)
					{
						packCompatInfo.PackStatus = PackErrorCode.PriorSWVersion;
						packCompatInfo.CMBMismatch = true;
						packCompatInfo.CMBPrereq = revision.ToString();
						packCompatInfo.CMBActual = buildVersion;
						return packCompatInfo;
					}
				}
				packCompatInfo.PriorVersionCMB = true;
			}
			return packCompatInfo;
		}

		/// <summary>
		/// Compares build modes only for modeler types that accept a build mode, treating an empty
		/// mode as "none" so that it matches the stored pack value.
		/// </summary>
		private bool isBuildModeCompatible(string buildMode)
		{
			bool compatible = true;
			string mode = ((!buildMode.Equals("")) ? buildMode : "none");
			if (Module1.modelerCanAcceptBuildModeChar(_modelerInfo.ModelerType))
			{
				compatible = string.Equals(_packBuildMode, mode);
			}
			return compatible;
		}

		/// <summary>
		/// Moves every footprint so that the pack's extent starts at the origin, or for "center" so
		/// that it sits in the middle of the envelope. Horizontal-class modelers are centered only
		/// in x and aligned to y 0. For a width of 10.3 and parts spanning x 1..5, shiftX is
		/// (10.3-4)*0.5-1 = 2.15, giving 3.15..7.15.
		/// </summary>
		private void shiftAll(string location)
		{
			double minX = 60.0;
			double minY = 60.0;
			double maxX = -60.0;
			double maxY = -60.0;
			for (int i = 0; i < _cmbList.Count; i++)
			{
				CmbInfo cmbInfo = _cmbList[i];
				double jobWidth = cmbInfo.footprintBbox[1, 0] - cmbInfo.footprintBbox[0, 0];
				double jobHeight = cmbInfo.footprintBbox[1, 1] - cmbInfo.footprintBbox[0, 1];
				double jobMinX = cmbInfo.footprintBbox[0, 0];
				double jobMinY = cmbInfo.footprintBbox[0, 1];
				if (jobMinX < minX)
				{
					minX = jobMinX;
				}
				double jobMaxX = jobMinX + jobWidth;
				if (jobMaxX > maxX)
				{
					maxX = jobMaxX;
				}
				if (jobMinY < minY)
				{
					minY = jobMinY;
				}
				double jobMaxY = jobMinY + jobHeight;
				if (jobMaxY > maxY)
				{
					maxY = jobMaxY;
				}
			}
			double shiftX;
			double shiftY;
			if (string.Compare(location, "center") == 0)
			{
				shiftX = (_envelopeWidth - (maxX - minX)) * 0.5 - minX;
				shiftY = ((!Module1.isModelerHorizontalClassChar(_modelerInfo.ModelerType)) ? ((_envelopeHeight - (maxY - minY)) * 0.5 - minY) : (0.0 - minY));
			}
			else
			{
				shiftX = 0.0 - minX;
				shiftY = 0.0 - minY;
			}
			for (int j = 0; j < _cmbList.Count; j++)
			{
				CmbInfo cmbInfo = _cmbList[j];
				cmbInfo.footprintBbox[0, 0] += shiftX;
				cmbInfo.footprintBbox[1, 0] += shiftX;
				cmbInfo.footprintBbox[0, 1] += shiftY;
				cmbInfo.footprintBbox[1, 1] += shiftY;
			}
			// The engine's envelope origin is moved by the opposite shift, so that its coordinates
			// follow the moved footprints.
			if (_cmbList.Count > 0)
			{
				double originShiftY = 0.0 - shiftY;
				double originShiftX = 0.0 - shiftX;
				Module1.doSpdqCmd($"MoveEnvelopeOrigin {originShiftX.ToString(CultureInfo.InvariantCulture)} {originShiftY.ToString(CultureInfo.InvariantCulture)}", null, 0);
			}
			// The positions changed, so the saved list can no longer stand for the pack.
			if (File.Exists(_oldPackList))
			{
				File.Delete(_oldPackList);
			}
			_oldPackList = "";
		}

		/// <summary>
		/// Writes one line per part: the full path in braces, then the footprint minimum x and y,
		/// the rotation angle and the contour shift x and y, all in invariant culture. If the file
		/// cannot be created, the failure is logged and nothing is written.
		/// </summary>
		private void savePackList(string packListName, bool excludeSacTower)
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
				// Sacrificial tower parts are left out only when the caller asks for it.
				if (cmbInfo.sacrificePart && excludeSacTower)
				{
					continue;
				}
				StringBuilder line = new StringBuilder();
				line.AppendFormat("{{{0}}} {1} {2} ", cmbInfo.fullPath, cmbInfo.footprintBbox[0, 0].ToString(CultureInfo.InvariantCulture), cmbInfo.footprintBbox[0, 1].ToString(CultureInfo.InvariantCulture));
				line.AppendFormat("{0} {1} {2}", cmbInfo.rotateAngle.ToString(CultureInfo.InvariantCulture), cmbInfo.shiftContours.X.ToString(CultureInfo.InvariantCulture), cmbInfo.shiftContours.Y.ToString(CultureInfo.InvariantCulture));
				streamWriter.WriteLine(line.ToString());
			}
			streamWriter.Close();
			fileStream.Close();
		}

		/// <summary>
		/// Holds nothing to release; Dispose only suppresses finalization.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
