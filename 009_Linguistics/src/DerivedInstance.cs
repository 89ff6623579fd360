/*
 * Instance made from another instance, which OriginInstance returns.
 */
namespace Linguistics
{
	public interface DerivedInstance
	{
		Instance OriginInstance { get; }
	}
}
