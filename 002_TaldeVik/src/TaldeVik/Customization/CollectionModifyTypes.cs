/*
 * Add is zero, so an unset value means Add.
 */
namespace TaldeVik.Customization
{
	/// <summary>
	/// Sets the type of modification a data set is going to use
	/// </summary>
	public enum CollectionModifyTypes
	{
		Add,
		Remove
	}
}
