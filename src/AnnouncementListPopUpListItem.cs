/*
 * Announcement list row; the controller writes a message title into TitleLabel.
 */
using UnityEngine;

public class AnnouncementListPopUpListItem : DRANETECListItem 
{
	[SerializeField] public UILabel TitleLabel;
}
