/*
 * Creates the shared COM imaging factory once, in the static constructor, from the class-id
 * constant; other code uses factory.
 */
using System;

namespace Gfx
{
	public static class ImagingFactory
	{
		public static IImagingFactory factory;
		const string IMAGING_FACTORY_GUID = "327ABDA8-072B-11D3-9D7B-0000F81EF32E";
		static ImagingFactory()
		{
			factory =
				(IImagingFactory)Activator.CreateInstance(
                    Type.GetTypeFromCLSID(new Guid(IMAGING_FACTORY_GUID)));
		}
	}
}
