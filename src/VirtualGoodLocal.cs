using UnityEngine;
using System.Collections.Generic;
using VirtualGoodsFramework;

public class VirtualGoodLocal : VirtualGood 
{
	public List<LocalResource> resources = null;
	
	public override bool ResourceExists(string name)
	{
		foreach(LocalResource lResource in resources)
		{
			if(lResource.name == name && lResource.resourcePath.Length > 0)
				return true;
		}
		
		return false;
	}
	
	/* retrieves a local resource (this will only load a given path for a resource once) */
	public override object GetResourceByName (string name)
	{
		foreach(LocalResource lResource in resources)
		{
			if(lResource.name == name)
			{
				lResource.Load();
				return lResource.Resource;
			}
		}
		
		Debug.LogWarning("unable to find local resource by name: " + name);
		return null;
	}
}
