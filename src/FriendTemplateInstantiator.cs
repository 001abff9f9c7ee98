using UnityEngine;
using BRADADEX.PlayWithFriends.UI;

/// <summary>
/// Makes a friends list row: a copy of the template under the parent, named inName, shown.
/// </summary>
public static class FriendTemplateInstantiator
{
	public static IFriendTemplate Instantiate(GameObject inTemplate, string inName, GameObject inParent)
	{
		GameObject row = NGUITools.AddChild(inParent, inTemplate);
		row.name = inName;

		IFriendTemplate template = row.GetComponent<UIFriendsTemplateBase>();
		if (template != null)
		{
			template.Show();
		}
		return template;
	}
}
