namespace PackMethods
{
	/// <summary>
	/// A candidate place for a job: its id and box ([0,*] minimum x, y, z; [1,*] maximum).
	/// </summary>
	public class BBox
	{
		public int Id { get; private set; }

		public double[,] Box { get; private set; }

		public BBox(int id, double[,] box)
		{
			Id = id;
			Box = new double[2, 3];
			CopyBox(Box, box);
		}

		public static void CopyBox(double[,] target, double[,] source)
		{
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					target[i, j] = source[i, j];
				}
			}
		}

		/// <summary>
		/// Orders candidates by how far their corner lies from the tray's origin, nearest first;
		/// at equal distance the lower one, then the one further left, comes first.
		/// </summary>
		public static int DistCompare(BBox a, BBox b)
		{
			double da = a.Box[0, 0] * a.Box[0, 0] + a.Box[0, 1] * a.Box[0, 1];
			double db = b.Box[0, 0] * b.Box[0, 0] + b.Box[0, 1] * b.Box[0, 1];
			int result = da.CompareTo(db);
			if (result == 0)
			{
				result = a.Box[0, 1].CompareTo(b.Box[0, 1]);
			}
			if (result == 0)
			{
				result = a.Box[0, 0].CompareTo(b.Box[0, 0]);
			}
			return result;
		}
	}
}
