/*
 * Displays one friend entry: Init binds a FreeSpinsData, sets the name and avatar, and hooks the
 * data's callbacks so state changes repaint the row. InitWidget prefers the get button, then send,
 * then the done look, based on the data flags. Click listeners exist only while enabled, which
 * suits pooled reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIFreeSpinsItem : FreeSpinsBase {

	public Text Name;
	public Button Get;
	public Button Send;

	public GameObject Hook;
	public GameObject socket;
	public GameObject plug;

	FreeSpinsData data;
	public FreeSpinsData Data {
		get {
			return data;
		}
		set {
			data = value;
			Name.text = Data.name;
			// A positive cur_pic selects a built-in "head/N" avatar, otherwise the platform
			// picture path is used.
			gameObject.BroadcastMessage("updateData", Utils.Hash(
				"head", data.cur_pic > 0 ? "head/" + data.cur_pic : data.fbpic));
		}
	}

	/// <summary>
	/// After a get, the send button appears if the entry is still sendable; after a send, the get
	/// button if still collectable; otherwise the hook and plug.
	/// </summary>
	public override void UpdateState(SpinsChangeType type) {
		HideAllWidget();
		switch (type) {
		case SpinsChangeType.Get:
			Data.isGot = true;
			if (CanSend) {
				Send.gameObject.SetActive(true);
			} else {
				Hook.SetActive(true);
				plug.SetActive(true);
			}
			break;
		case SpinsChangeType.Send:
			if (CanGet) {
				Get.gameObject.SetActive(true);
			} else {
				Hook.SetActive(true);
				plug.SetActive(true);
				break;
			}
			break;
		default:
			Hook.SetActive(true);
			plug.SetActive(true);
			break;
		}
	}
	public override void Init(System.Object data) {
		Data = data as FreeSpinsData;
		Data.OnGetSpins = HandleOnGetSpins;
		Data.OnSendSpins = HandleOnSendSpins;
		InitWidget();
	}
	public override bool CanGet { get { return Data.get == 1;} }
	public override bool CanSend { get { return Data.send == 1;} }
	public override int Puid { get { return Data.uid;} }

	void OnEnable() {
		Get.onClick.AddListener(GetSpins);
		Send.onClick.AddListener(SendSpins);
		// A pooled row enabled before its first Init has no data yet, so widget setup waits for
		// Init.
		if (data == null) return;
		InitWidget();
		if (Data != null) {
			if (Data.OnGetSpins == null)
				Data.OnGetSpins = HandleOnGetSpins;
			if (Data.OnSendSpins == null)
				Data.OnSendSpins = HandleOnSendSpins;
		}
	}
	void OnDisable() {
		Get.onClick.RemoveAllListeners();
		Send.onClick.RemoveAllListeners();
		HideAllWidget();
		if (Data != null) {
			Data.OnGetSpins -= HandleOnGetSpins;
			Data.OnSendSpins -= HandleOnSendSpins;
		}
	}
	void HideAllWidget() {
		Get.gameObject.SetActive(false);
		Send.gameObject.SetActive(false);
		Hook.SetActive(false);
		socket.SetActive(false);
		plug.SetActive(false);
	}
	void InitWidget() {
		HideAllWidget();
		if (CanGet) {
			Get.gameObject.SetActive(true);
			socket.SetActive(true);
		} else if (CanSend) {
			Send.gameObject.SetActive(true);
			socket.SetActive(true);
		} else {
			Hook.SetActive(true);
			plug.SetActive(true);
		}
	}
	void HandleOnSendSpins() {
		UpdateState(SpinsChangeType.Send);
	}
	void HandleOnGetSpins() {
		UpdateState(SpinsChangeType.Get);
	}
}
