namespace Wellano.Common
{
	/// <summary>
	/// An element that NamedList can find by its name.
	/// </summary>
	public interface IHasName
	{
		string Name { get; }
	}
}
