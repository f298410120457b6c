/*
 * About dialog that shows version info and links. Start fills the version text before base.Start
 * runs the show. The three link buttons send host message 4105 with their URL constant, the store
 * button sends 4106 with no string, and support opens the redeem-code dialog.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 设置界面的Dialog
/// 7.1改版后，逻辑修改为关于我们后与Setting页面，并修改顺序
/// </summary>
public class DialogAboutUs : DialogController
{
	/// <summary>
	/// FB的链接
	/// </summary>
	private const string URL_FACEBOOK = "https://social.example/games-team";

	/// <summary>
	/// AD Choice的链接
	/// </summary>
	private const string URL_AD_CHOICE = "https://m.facebook.com/ads/audience_network/?_rdr";

	/// <summary>
	/// 政策条款的链接
	/// </summary>
	private const string URL_POLICY = "http://policy.example/privacy.html";

	/// <summary>
	/// 版本号与versionCode
	/// </summary>
	[SerializeField]
	private Text m_versionMsg;

	protected override void Start()
	{
		//加载版本信息
		m_versionMsg.text = "V" + AppUtils.VERSION_NAME + " (" + AppUtils.VERSION_CODE + ")";
		// base.Start adds the canvas and starts the show, so it runs only after the version text
		// is set.
		base.Start();
	}

	public void OnClickSupport()
	{
		GameObject go = DialogManager.Instance.LoadDialog("DialogRedeemCode");
		DialogManager.Instance.ShowDialog(go);
	}

	public void OnClickFacebook()
	{
		AppUtils.SendHostMessage(4105, 0, 0, URL_FACEBOOK);
	}

	public void OnClickGooglePlay()
	{
		AppUtils.SendHostMessage(4106, 0, 0);
	}

	public void OnClickAdChoice()
	{
		AppUtils.SendHostMessage(4105, 0, 0, URL_AD_CHOICE);
	}

	public void OnClickPolicy()
	{
		AppUtils.SendHostMessage(4105, 0, 0, URL_POLICY);
	}
}
