using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PackMethods
{
	/// <summary>
	/// Placing jobs on the tray: adding, turning and repacking, with the engine told of every
	/// job's place (AddCmb, RotateCmb, MoveCmb) so that its fit and overlap answers match.
	/// </summary>
	public partial class PackMethod
	{
		/// <summary>
		/// The most jobs one pack holds.
		/// </summary>
		public const int MaxPackCount = 100;

		/// <summary>
		/// Adds a job to the pack. A job that is not a copy of one already packed (selectedPart)
		/// is first checked against the printer and the pack. The job then gets a free place on
		/// the tray (the sacrificial tower goes front right); where auto-rotation is allowed, a job
		/// that finds none is tried once more a quarter turn round. The job is registered with the engine under the next model number, the
		/// engine confirms the place in a restricted pack, and with automatic centring on the
		/// pack is centred.
		/// </summary>
		public PackCompatInfo addModelToGrid(CmbInfo cmbInfo, bool selectedPart)
		{
			PackCompatInfo packCompatInfo = new PackCompatInfo();
			if (_cmbList.Count >= MaxPackCount)
			{
				packCompatInfo.PackStatus = PackErrorCode.maxCount;
				packCompatInfo.ModelerPrereq = MaxPackCount.ToString(CultureInfo.InvariantCulture);
				return packCompatInfo;
			}
			if (!selectedPart)
			{
				packCompatInfo = isModelCompatible(cmbInfo);
				if (packCompatInfo.PackStatus != PackErrorCode.Success)
				{
					return packCompatInfo;
				}
			}
			int id = _cmbSequenceNum;
			bool turned = false;
			double[,] box = new double[2, 3];
			BBox.CopyBox(box, cmbInfo.footprintBbox);
			if (cmbInfo.sacrificePart)
			{
				positionSacrificialTower(box);
			}
			else if (!findJobLocation(id, box, _cmbList))
			{
				double angle = cmbInfo.rotateAngle;
				if (_allowAutoRotate)
				{
					cmbInfo.setRotation(angle + 90.0);
					BBox.CopyBox(box, cmbInfo.footprintBbox);
				}
				if (!_allowAutoRotate || !findJobLocation(id, box, _cmbList))
				{
					cmbInfo.setRotation(angle);
					packCompatInfo.PackStatus = PackErrorCode.PartDoesNotFit;
					return packCompatInfo;
				}
				turned = true;
			}
			// A job turned to fit, or one whose own place in its file is off this tray, cannot be
			// sent as it is: the pack must be merged.
			_postAddMergeNeeded = turned || envelopeCheck(cmbInfo.boundingBox) != PackErrorCode.Success;
			BBox.CopyBox(cmbInfo.footprintBbox, box);
			cmbInfo.modelNumber = id;
			cmbInfo.overlap = false;
			cmbInfo.nodeLocation = default(System.Drawing.PointF);
			registerCmb(cmbInfo);
			if (!cmbInfo.sacrificePart && !_unrestrictedPack && jobFits(id) != PackErrorCode.Success)
			{
				Module1.doSpdqCmd(string.Format("RemoveCmb \"{0}\"", id.ToString(CultureInfo.InvariantCulture)), null, 0);
				packCompatInfo.PackStatus = PackErrorCode.PartDoesNotFit;
				return packCompatInfo;
			}
			_cmbSequenceNum++;
			if (_cmbList.Count == 0)
			{
				_cmbComment = cmbInfo.comment.ToString();
			}
			_cmbList.Add(cmbInfo);
			_cumulativeBuildTime += cmbInfo.timeEstimate;
			_cumulativePartVolume += cmbInfo.partVolume;
			_cumulativeSupportVolume += cmbInfo.supportVolume;
			if (_shift)
			{
				shiftAll("center");
			}
			return packCompatInfo;
		}

		/// <summary>
		/// Turns the job with that model number by degrees (counterclockwise) about its centre. A
		/// job that then sticks out of the tray is moved back inside; false, with the job left as
		/// it was, when it still does not fit there.
		/// </summary>
		public bool doRotateModel(string partNumber, double degrees)
		{
			CmbInfo cmbInfo = _cmbList.Find(c => c.modelNumber.ToString(CultureInfo.InvariantCulture) == partNumber);
			if (cmbInfo == null)
			{
				return false;
			}
			double angle = cmbInfo.rotateAngle;
			double[,] oldBox = new double[2, 3];
			BBox.CopyBox(oldBox, cmbInfo.footprintBbox);
			cmbInfo.setRotation(angle + degrees);
			double[,] box = new double[2, 3];
			BBox.CopyBox(box, cmbInfo.footprintBbox);
			double dx = Math.Max(0.0, -box[0, 0]) - Math.Max(0.0, box[1, 0] - _envelopeWidth);
			double dy = Math.Max(0.0, -box[0, 1]) - Math.Max(0.0, box[1, 1] - _envelopeHeight);
			box[0, 0] += dx;
			box[1, 0] += dx;
			box[0, 1] += dy;
			box[1, 1] += dy;
			List<CmbInfo> others = _cmbList.FindAll(c => c != cmbInfo);
			if (jobFits(box, others, checkOverlap: false) != PackErrorCode.Success)
			{
				cmbInfo.setRotation(angle);
				BBox.CopyBox(cmbInfo.footprintBbox, oldBox);
				return false;
			}
			BBox.CopyBox(cmbInfo.footprintBbox, box);
			Module1.doSpdqCmd(string.Format(CultureInfo.InvariantCulture, "RotateCmb {0} {1}", cmbInfo.modelNumber, degrees), null, 0);
			moveCmb(cmbInfo.modelNumber, dx, dy);
			return true;
		}

		/// <summary>
		/// Packs all jobs again from the tray's origin in a restricted pack, largest footprint
		/// first, the sacrificial tower last; centres the pack when packing at the centre. When a
		/// job finds no place, every job keeps its place and false is returned.
		/// </summary>
		public bool autoPackJob()
		{
			List<CmbInfo> order = new List<CmbInfo>(_cmbList);
			List<double[,]> oldBoxes = order.ConvertAll(c => (double[,])c.footprintBbox.Clone());
			bool unrestricted = _unrestrictedPack;
			bool placedAll = true;
			_unrestrictedPack = false;
			_cmbList.Clear();
			foreach (CmbInfo cmbInfo in order.OrderBy(c => c.sacrificePart).ThenByDescending(c => (c.footprintBbox[1, 0] - c.footprintBbox[0, 0]) * (c.footprintBbox[1, 1] - c.footprintBbox[0, 1])))
			{
				double[,] box = new double[2, 3];
				BBox.CopyBox(box, cmbInfo.footprintBbox);
				if (cmbInfo.sacrificePart)
				{
					positionSacrificialTower(box);
				}
				else if (!findJobLocation(cmbInfo.modelNumber, box, _cmbList))
				{
					placedAll = false;
					break;
				}
				BBox.CopyBox(cmbInfo.footprintBbox, box);
				_cmbList.Add(cmbInfo);
			}
			_cmbList.Clear();
			_cmbList.AddRange(order);
			_unrestrictedPack = unrestricted;
			for (int i = 0; i < order.Count; i++)
			{
				if (!placedAll)
				{
					BBox.CopyBox(order[i].footprintBbox, oldBoxes[i]);
				}
				else
				{
					moveCmb(order[i].modelNumber, order[i].footprintBbox[0, 0] - oldBoxes[i][0, 0], order[i].footprintBbox[0, 1] - oldBoxes[i][0, 1]);
				}
			}
			if (!placedAll)
			{
				return false;
			}
			if (_packAtCenter)
			{
				shiftAll("center");
			}
			resetListPck();
			return true;
		}

		/// <summary>
		/// Tells the engine of a job and puts it where the job lies: the engine takes the file at
		/// its own place, turned about its centre, so it is moved by the difference of centres.
		/// </summary>
		private void registerCmb(CmbInfo cmbInfo)
		{
			Module1.doSpdqCmd(string.Format(CultureInfo.InvariantCulture, "AddCmb {{{0}}} {{{1}}}", cmbInfo.modelNumber, cmbInfo.fullPath.Replace('\\', '/')), null, 0);
			if (cmbInfo.rotateAngle != 0.0)
			{
				Module1.doSpdqCmd(string.Format(CultureInfo.InvariantCulture, "RotateCmb {0} {1}", cmbInfo.modelNumber, cmbInfo.rotateAngle), null, 0);
			}
			double cx = (cmbInfo.boundingBox[0, 0] + cmbInfo.boundingBox[1, 0]) / 2.0;
			double cy = (cmbInfo.boundingBox[0, 1] + cmbInfo.boundingBox[1, 1]) / 2.0;
			moveCmb(cmbInfo.modelNumber, cmbInfo.footprintBbox[0, 0] + cmbInfo.shiftContours.X - cx, cmbInfo.footprintBbox[0, 1] + cmbInfo.shiftContours.Y - cy);
		}

		private static void moveCmb(int modelNumber, double dx, double dy)
		{
			Module1.doSpdqCmd(string.Format(CultureInfo.InvariantCulture, "MoveCmb {0} {1} {2}", modelNumber, dx, dy), null, 0);
		}
	}
}
