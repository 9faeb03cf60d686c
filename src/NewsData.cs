/*
 * One news page entry, deserialized from XML. Its button wording is localized through Language.Get
 * with the "News" argument.
 */
using UnityEngine;

public class NewsData
{
	public NewsType newsType;
	public string wordingOfNewsBtn;
	public string categoryIndex;
	public string itemIndex;
	public string url;
	public string staffID;
	public string newsPrefabPath;
	
	public string localizedBtnWordings { get { return Language.Get(wordingOfNewsBtn, "News"); } }
}
