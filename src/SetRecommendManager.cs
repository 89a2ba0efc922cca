/*
 * Reads the SetRecommend text resource as XML, parses its root element's suitIndex attribute and
 * stores it in UIManagerMain.m_SetRecommendData. It has to run before UIManagerMain.Start, which
 * matches that index against the suit prefabs.
 */
using UnityEngine;

public static class SetRecommendManager
{
	public static void LoadSetRecommend()
	{
		TextAsset xmltext = Resources.Load<TextAsset>("SetRecommend");
		if (xmltext == null)
		{
			Debug.LogWarning("SetRecommend not found");
			return;
		}

		System.Xml.XmlDocument myDoc = new System.Xml.XmlDocument();
		myDoc.LoadXml(xmltext.text);
		System.Xml.XmlElement elm = myDoc.SelectSingleNode("SetRecommend") as System.Xml.XmlElement;

		SetRecommendData data = new SetRecommendData();
		data.suitIndex = int.Parse(elm.GetAttribute("suitIndex"));
		UIManagerMain.m_SetRecommendData = data;
	}
}
