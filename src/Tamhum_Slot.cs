/*
 * Stores one list slot's trip id and its "true"/"false" condition tag, both written by
 * Tamhum_List. When the slot is pressed, it either explains the unmet conditions in a message or
 * asks Tamhum_List to start the trip.
 */
using UnityEngine;
using OwlDataAssetComponent;
using OwlCodeExtensions;

public class Tamhum_Slot : MonoBehaviour {
	
	public string list_id ;
	public string list_check ;

	public void TamhumStart()
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		// 아직 조건이 충족되지 않았다면, 충족되지 않은 조건을 몇개인지 안내하고 어떤 조건인지 알려줌(1동물을 모으세요! 라고)
		if (list_check == "false")
		{
            var tamhum_data = OwlDataAssetManager.Instance.FindData("db_tamhum_list", "id", list_id)[0];
			string alert_text = string.Empty;
			// The required-character check runs only when both its type and its id are set. The
			// three branches differ only in message text: 227 for type "0", 256 for type "1", and
			// 257 for any other type.
			if (tamhum_data["check_mand_type"] != "-" && tamhum_data["check_mand_id"] != "-")
			{
				if (tamhum_data["check_mand_type"] == "0")
				{
					if (msystem.GetMandCount(tamhum_data["check_mand_type"].ToInt(),tamhum_data["check_mand_id"].ToInt()) <= 0)
					{
                        var _data = msystem.GetMandrakeData(tamhum_data["check_mand_type"], tamhum_data["check_mand_id"]);
                        alert_text = string.Format(msystem.TextLoad(227), _data["character_title"], _data["character_name"], _data["no"]);
					}
				}
				else if (tamhum_data["check_mand_type"] == "1")
				{
					if (msystem.GetMandCount(tamhum_data["check_mand_type"].ToInt(),tamhum_data["check_mand_id"].ToInt()) <= 0)
					{
						var _data = msystem.GetMandrakeData(tamhum_data["check_mand_type"], tamhum_data["check_mand_id"]);
						alert_text = string.Format(msystem.TextLoad(256), _data["character_title"], _data["character_name"], _data["no"]);
					}
				}
				else
				{
					if (msystem.GetMandCount(tamhum_data["check_mand_type"].ToInt(),tamhum_data["check_mand_id"].ToInt()) <= 0)
					{
						var _data = msystem.GetMandrakeData(tamhum_data["check_mand_type"], tamhum_data["check_mand_id"]);
						alert_text = string.Format(msystem.TextLoad(257), _data["character_title"], _data["character_name"], _data["no"]);
					}
				}
			}
			// Counts how many of the three prerequisite trips the player has not done yet. Columns
			// set to "-" are skipped.
			int list_count = 0;
			if (tamhum_data["check_tam_1"] != "-")
			{
				if (msystem.LoadTamhumData(tamhum_data["check_tam_1"].ToInt()) <= 0)
				{
					list_count = list_count + 1;
				}
			}
			if (tamhum_data["check_tam_2"] != "-")
			{
				if (msystem.LoadTamhumData(tamhum_data["check_tam_2"].ToInt()) <= 0)
				{
					list_count = list_count + 1;
				}
			}

			if (tamhum_data["check_tam_3"] != "-")
			{
				if (msystem.LoadTamhumData(tamhum_data["check_tam_3"].ToInt()) <= 0)
				{
					list_count = list_count + 1;
				}
			}

			if (list_count > 0)
			{
				// When both messages apply, a blank line separates the character message from the
				// count message.
				if (alert_text == string.Empty)
					alert_text+= string.Format(msystem.TextLoad(228), list_count);

				else
					alert_text += System.Environment.NewLine + System.Environment.NewLine + string.Format(msystem.TextLoad(228), list_count);
			}
			GameObject.Find("mainControl").GetComponent<Main_Control>().ViewMsg(alert_text, msystem.TextLoad(3), 0, string.Empty);
		}
		else
		{
			GameObject.Find("Tamhum_List(Clone)").GetComponent<Tamhum_List>().StartTamhum(OwlDataAssetManager.Instance.FindData("db_tamhum_list", "id", list_id)[0]);
		}
	}
}
