namespace PackMethods
{
	/// <summary>
	/// Asks the packing tab for its sacrificial-tower settings: whether a tower is used, its
	/// height and whether it is built to the full height of the pack.
	/// </summary>
	public delegate void SacPartParamDelegate(ref bool useFlag, ref double towerHeight, ref bool fullHeightFlag);
}
