/*
 * Tags a class with the single FileType it can be loaded from. Only classes can carry it.
 */
using System;

namespace Brivizo
{
	[AttributeUsage(AttributeTargets.Class)]
	public class LoadableFromAttribute : Attribute
	{
		public readonly FileType FileType;

		public LoadableFromAttribute(FileType fileType)
		{
			FileType = fileType;
		}
	}
}
