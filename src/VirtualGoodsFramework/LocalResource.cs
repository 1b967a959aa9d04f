/*
 * Describes one named resource of a local virtual good and turns resourcePath into a value on
 * Load. Depending on the type, that value is the path text itself, an integer parsed from it, a
 * localized string looked up by that integer, or an asset loaded once through Resources and then
 * reused. The result is held in resource and read through Resource.
 */
using UnityEngine;
using System;

namespace VirtualGoodsFramework
{
	[System.Serializable]
	public class LocalResource 
	{
		public enum ResourceType { Object, Prefab, Texture2D, Material, StringData, IntegerData, LocalizedTag, BundlePrefab }
		
		public string name;
		public string resourcePath;
		
		public ResourceType resourceType = ResourceType.Prefab;
		
		private object resource;
		
		public void Load() 
		{
			switch(resourceType) 
			{
				case ResourceType.StringData:
				{
					this.resource = resourcePath;
					break;
				}
				case ResourceType.IntegerData:
				{
					this.resource = Convert.ToInt32(resourcePath);
					break;
				}
				case ResourceType.LocalizedTag:
				{
					int tag = Convert.ToInt32(resourcePath);
					this.resource = LocalizationManager.instance.Get(tag);
					break;
				}
				default: 
				{
					/* attempt to load resource if already known beforehand */
					if(this.resource == null && resourcePath.Length > 0) 
					{
						this.resource = Resources.Load(resourcePath);
					}
					break;
				}
			}
		}
		
		public object Resource 
		{
			get { return this.resource; }
		}
	}
}
