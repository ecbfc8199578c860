/*
 * A BaseSource subclass that adds nothing and inherits everything unchanged.
 */
using Core.BL;

namespace Core.DL
{
	public class AdvertSource : BaseSource
	{
	}
}
