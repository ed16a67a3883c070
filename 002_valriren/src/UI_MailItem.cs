/*
 * Fills one mail row's summary and detail widgets from setter calls. On Start it shows or hides
 * the attachment, claim and link parts according to flags those setters raised. The setters must
 * therefore run before Start; later calls still update labels but change no visibility. Claiming
 * calls MailManager.RequestReadMark with the id from SetID, which is 0 if SetID was never called.
 */
using UnityEngine;

public class UI_MailItem : MonoBehaviour 
{
	int mID = 0;
	/// <summary>
	/// Set by SetLink: true for any link other than the empty string, a null link included.
	/// </summary>
	bool mbLink = false;
	bool mbAccessorie = false;	
	
	public UILabel LabelSummaryTime = null;
	public UILabel LabelSummaryTitle = null;
	public UILabel LabelSummaryDiamond = null;
	public UILabel LabelSummaryCrystal = null;
	public UILabel LabelSummaryTitanium = null;
	public UILabel LabelSummaryIron = null;
	public UILabel LabelSummaryUranium = null;
	public UISprite SpriteSummaryBackground = null;
	public Transform SummaryAccessorie = null;
	
	public UILabel LabelDetailTitle = null;
	public UILabel LabelDetailText = null;
	public UILabel LabelDetailDiamond = null;
	public UILabel LabelDetailCrystal = null;
	public UILabel LabelDetailTitanium = null;
	public UILabel LabelDetailIron = null;
	public UILabel LabelDetailUranium = null;
	public UILabel LabelDetailLink = null;
	public UISprite SpriteDetailBackground = null;
	public UISprite SpriteDetailGetIt = null;
	public Transform DetailGetIt = null;
	public Transform DetailLink = null;
	public Transform DetailAccessorie = null;
	
	public void SetID(int id)
	{
		mID = id;
	}
	
	/// <summary>
	/// Gray plus a disabled BoxCollider on the claim sprite marks a read item and stops it taking
	/// clicks; that sprite's object must carry a BoxCollider.
	/// </summary>
	public void SetReadMask(bool bRead)
	{
		if(bRead)
		{
			SpriteSummaryBackground.color = Color.gray;
			SpriteDetailBackground.color = Color.gray;
			SpriteDetailGetIt.color = Color.gray;
			SpriteDetailGetIt.gameObject.GetComponent<BoxCollider>().enabled = false;
		}else{
			SpriteSummaryBackground.color = Color.white;
			SpriteDetailBackground.color = Color.white;
			SpriteDetailGetIt.color = Color.white;
			SpriteDetailGetIt.gameObject.GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	public void SetTime(long time)
	{
	}
	
	public void SetTitle(string title)
	{
		LabelDetailTitle.text = LabelSummaryTitle.text = title;
	}
	
	public void SetText(string text)
	{
		LabelDetailText.text = text;
	}
	
	public void SetLink(string link)
	{
		LabelDetailLink.text = link;
		mbLink = (link != string.Empty);
	}
	
	public void SetDiamond(int count)
	{
		// Each resource setter only raises the flag, so any positive resource shows
		// the attachment area.
		mbAccessorie |= count > 0;
		// Shows the count as x followed by the number, so 100 becomes x100, on both the summary
		// and detail labels.
		LabelDetailDiamond.text = LabelSummaryDiamond.text = string.Format("x{0}", count);
	}
	
	public void SetCrystal(int count)
	{
		mbAccessorie |= count > 0;
		LabelDetailCrystal.text = LabelSummaryCrystal.text = string.Format("x{0}", count);
	}
	
	public void SetTitanium(int count)
	{
		mbAccessorie |= count > 0;
		LabelDetailTitanium.text = LabelSummaryTitanium.text = string.Format("x{0}", count);
	}
	
	public void SetIron(int count)
	{
		mbAccessorie |= count > 0;
		LabelDetailIron.text = LabelSummaryIron.text = string.Format("x{0}", count);
	}
	
	public void SetUranium(int count)
	{
		mbAccessorie |= count > 0;
		LabelDetailUranium.text = LabelSummaryUranium.text = string.Format("x{0}", count);
	}
	
	void Start () 
	{
		// Reads the flags only once, here; an item whose resource counts are all zero or below
		// gets no claim button or attachment areas.
		DetailGetIt.gameObject.SetActive(mbAccessorie);
		SummaryAccessorie.gameObject.SetActive(mbAccessorie);
		DetailAccessorie.gameObject.SetActive(mbAccessorie);
		DetailLink.gameObject.SetActive(mbLink);
	}
	
	public void OnGetIt()
	{
		LevelSingleton<MailManager>.Instance.RequestReadMark(mID);
	}
}
