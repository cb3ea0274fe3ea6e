/*
 * Switches a menu path option between shown and hidden, and between clickable and locked, through
 * its collider, label color and lock sprite.
 */
using UnityEngine;

public class PathChoiceWrapper : CustomMonoBehaviour
{
	public Collider collider_;

	public UIButtonMessage message_dispatcher_;
	public UILabel text_label_;

	public GameObject locked_sprite_;

	public Color disabled_col_ = Color.grey;
	public Color enabled_col_ = Color.blue;
	
	public void setOption(bool active, bool locked)
	{
		MyGameObject.SetActive(active);

		// Locking turns off the collider so clicks stop. The label and lock sprite are optional,
		// but the collider must be assigned.
		if (locked)
		{
			collider_.enabled = false;
			if (text_label_)
			{
				text_label_.color = disabled_col_;
			}
			if (locked_sprite_)
			{
				locked_sprite_.SetActive(true);
			}
		}
		else
		{
			collider_.enabled = true;
			if (text_label_)
			{
				text_label_.color = enabled_col_;
			}
			if (locked_sprite_)
			{
				locked_sprite_.SetActive(false);
			}
		}
	}

}
