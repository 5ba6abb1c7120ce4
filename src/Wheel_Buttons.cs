/*
 * Builds the wheel shop. Start clones a button template for each visible wheel in GameManager's
 * list and wires each clone to preview that wheel. The preview is kept in CarManager's
 * Shopping_Wheel_ID, separate from the fitted Wheel_ID. UpdateInfo shows the buy button and price
 * only while the two differ. Purchase_Wheels commits the preview, saves it per car and charges the
 * price, or opens the shop when money is short.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Wheel_Buttons : MonoBehaviour {

	internal static Wheel_Buttons Instance;

	public int Wheel_Price;
	public Text Wheel_Price_Text;
	public GameObject BtnPref;

	public GameObject Wheel_Buy_Button; // Кнопка покупки

	// Use this for initialization
	void Start () {
		Instance = this;
		// Starting the preview at the fitted wheel keeps the buy button hidden at first.
		CarManager.Instance.Shopping_Wheel_ID = CarManager.Instance.Wheel_ID; // Приравнивание временного ID

		for (int i = 0; i< GameManager.Instance.WheelsList.Length; i++)
		{
			var Wheel = GameManager.Instance.WheelsList[i];
			if (Wheel.GetHide())
				continue;
			GameObject btn = Instantiate(BtnPref);
			btn.transform.SetParent(BtnPref.transform.parent);
			btn.transform.localScale = Vector3.one;
			Button _btn =btn.GetComponent<Button>();
			Image _img =btn.GetComponent<Image>();

			_img.sprite = Wheel.ShopPic;//Установка изображения

			// A per-iteration copy gives each listener its own index; the list index is stored,
			// not Wheel.Id.
			int tId = i;
			_btn.onClick.AddListener(()=> {
				BtnSelectWheel(tId);
			});
			UI_Pnl_NewCar unl =btn.GetComponent<UI_Pnl_NewCar>();
			unl.Id = "Wheel_ID_"+Wheel.Id;
			unl.OnEnable();
		}
		// Only the template is hidden; the clones stay active.
		BtnPref.SetActive(false);
		UpdateInfo(); // Строка вывода информации
	}
	void OnDestroy() {
		Instance = null;
	}
	void UpdateInfo(){
		if ( CarManager.Instance.Shopping_Wheel_ID == CarManager.Instance.Wheel_ID ) {
			Wheel_Buy_Button.SetActive(false);
			Wheel_Price_Text.text = " ";
		} else {
			Wheel_Buy_Button.SetActive(true);
			Wheel_Price_Text.text = Wheel_Price.ToString()+" Cr.";
		}
	}
	public void Exit_Without_Buying(){
		CarManager.Instance.Update_Wheels();
		CarManager.Instance.Update_Car();
	}

	public void Purchase_Wheels(){
		if ( GameManager.Instance.Player_Money >= Wheel_Price ) {
			CarManager.Instance.Wheel_ID = CarManager.Instance.Shopping_Wheel_ID;
			// Saved per car, e.g. key "Car_ID_3_Wheel".
			MyPlayerPrefs.SetInt("Car_ID_" + CarManager.Instance.Car_ID.ToString() + "_Wheel",CarManager.Instance.Wheel_ID);
			GameManager.Instance.Player_Money -= Wheel_Price;
			GameManager.Instance.Save_Game();
			UpdateInfo();
		} else {
			GameManager.Instance.OpenShop ();
		}
	}

	public void BtnSelectWheel(int Id){
		StartCoroutine(Button_Wheel(Id));
	}

	IEnumerator Button_Wheel(int Id){
		// Each click starts its own delayed coroutine, so after quick clicks the last to finish
		// sets the preview.
		yield return new WaitForSeconds(0.3f);
		CarManager.Instance.Shopping_Wheel_ID = Id;
		CarManager.Instance.Update_Shop_Wheels();
		// Price is looked up by list index, matching the index captured at 481.
		Wheel_Price = GameManager.Instance.WheelsList[Id].Price;
		UpdateInfo();
	}
}
