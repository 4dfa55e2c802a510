/*
 * Reads a level's target list from one of the assigned XML text assets into a map from target id
 * to required count.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;                                                                     
using System.IO;   

public class LevelLoader : MonoBehaviour 
{
	public TextAsset[] levelXML;

	/// <summary>
	/// Clears targetList first, so an out-of-range level leaves it empty and returns false. Entries
	/// are read from target0, target1 and so on up to count - 1; a repeated id keeps its first
	/// limit.
	/// </summary>
	public bool LoadLevelTargets(int lvl, ref Dictionary<int, int> targetList)
	{
		targetList.Clear();

		if(lvl >= levelXML.Length)
		{
			return false;
		}

		string xmlText = levelXML[lvl].text;

		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, external references such as DTDs are not fetched.
		xmlDoc.XmlResolver = null;
		xmlDoc.Load(new StringReader(xmlText));

		int count = GetXmlInteger(xmlDoc, "//level/targets/count");
		for(int i = 0; i < count; i++)
		{
			int iID = GetXmlInteger(xmlDoc, "//level/targets/target" + i.ToString() + "/id");
			int iLimit = GetXmlInteger(xmlDoc, "//level/targets/target" + i.ToString() + "/count");

			if(!targetList.ContainsKey(iID))
			{
				targetList.Add(iID, iLimit);
			}
		}

		return true;
	}

	/// <summary>
	/// Returns 0 when the node is missing or its text isn't a valid integer, so a missing count
	/// yields no targets.
	/// </summary>
	public int GetXmlInteger(XmlDocument xDoc, string nodePath)
	{
		XmlNode node = xDoc.SelectSingleNode(nodePath);
		if(node == null)
		{
			return 0;
		}

		int i;
		try 
		{
			i = int.Parse(node.InnerXml);
		}
		catch
		{
			return 0;
		}

		return i;
	}
}
