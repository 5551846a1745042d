/*
 * Styles a UI Text from the current theme bundle. A JSON config entry chosen by fontType supplies
 * size, color, font file name and an optional gradient and shadow. The Text and any Gradient or
 * Shadow component on the same object are then updated. Type is MainTheme, so only main theme
 * changes trigger a reapply.
 */
using UnityEngine;
using SimpleJSON;

using UnityEngine.UI;
using System.IO;


/// <summary>
/// 字体设置 负责字体颜色、渐变（如果有渐变组件）
/// </summary>
public class ThemeFont :  GameTheme.BaseChild{
	
	/// <summary>
	/// The TAG.
	/// </summary>
	private const string TAG="[ThemeFont]";

	private const string JSON_KEY_COLOR="color";
	private const string JSON_KEY_GRADIENT = "gradient";
	private const string JSON_KEY_SHADOW = "shadow";
	private const string JSON_KEY_FONT = "font";
	private const string JSON_KEY_FONTSIZE = "fontSize";

	[SerializeField]
	private Text text;
	public FontType fontType;

	private GradientConfig mGradient;
	private ShadowConfig mShadow;
	private Color mFontColor;
	private int mFontSize;
	private Font mFont;
	private string mFontName;

	public override ThemeConfigType Type{
		get { return ThemeConfigType.MainTheme; }
	}
	protected override void ApplyConfig ()
	{
		TextAsset tf = GetAsset<TextAsset>(ThemeChildType.FontConfig);
		JSONClass json = JSON.Parse(tf.ToString())[fontType.ToString()].AsObject;
		string tempColor = json[JSON_KEY_COLOR];
		string tempGradient = json[JSON_KEY_GRADIENT];
		string tempShadow = json[JSON_KEY_SHADOW];
		// mFontName must be read before loading the Font asset, because GetAssetPath appends it to
		// the font folder path.
		mFontName = json[JSON_KEY_FONT];
		mFontSize = json[JSON_KEY_FONTSIZE].AsInt;
		mFontColor = StringUtils.ParseStr2Color(tempColor);
		mFont = GetAsset<Font>(ThemeChildType.Font);
		if (!string.IsNullOrEmpty(tempGradient))
		{
			mGradient = new GradientConfig();
			// The gradient value holds two colors, top first and bottom second.
			string[] gradients = tempGradient.Split(new char[] { ',', ' ' });
			mGradient.topColor = StringUtils.ParseStr2Color(gradients[0]);
			mGradient.botColor = StringUtils.ParseStr2Color(gradients[1]);
		}
		else
		{
			mGradient = null;
		}
		if (!string.IsNullOrEmpty(tempShadow))
		{
			mShadow = new ShadowConfig();
			// The shadow value is color, x, y; a color followed by "2,-2" gives an offset of (2,
			// -2), and int.Parse throws on a non-integer offset.
			string[] shadows = tempShadow.Split(new char[] { ',', ' ' });
			mShadow.color = StringUtils.ParseStr2Color(shadows[0]);
			mShadow.offset = new Vector2(int.Parse(shadows[1]), int.Parse(shadows[2]));
		}
		else
		{
			mShadow = null;
		}
		UpdateFont();

	}
	protected override string GetAssetPath (ThemeChildType childType)
	{
		if(childType == ThemeChildType.FontConfig)
		{
			return base.GetAssetPath(childType);
		}
		// For Font the base path is the theme's Font/ folder, so this yields
		// Assets/Theme/<id>/Font/<font name>.
		return Path.Combine(base.GetAssetPath(childType), mFontName);
	}

	private void UpdateFont()
	{
		text.fontSize = mFontSize;
		text.color = mFontColor;
		text.font = mFont;

		Gradient g = this.GetComponent<Gradient>();
		//如果挂了渐变
		if(g != null)
		{
			// A config without a gradient disables the component rather than leaving earlier
			// colors applied; the shadow below works the same way.
			bool enable = mGradient != null;
			g.enabled = enable;
			if(enable)
			{
				g.topColor = mGradient.topColor;
				g.bottomColor = mGradient.botColor;
			}
		}
		Shadow s = this.GetComponent<Shadow>();
		if (s != null)
		{
			bool enable = mShadow != null;
			s.enabled = enable;
			if (enable)
			{
				s.effectColor = mShadow.color;
				s.effectDistance = mShadow.offset;
			}
		}
	}

	public enum FontType
	{
		StatusBar,NavigationBar
	}

	private class GradientConfig
	{
		public Color topColor;
		public Color botColor;
	}
	private class ShadowConfig
	{
		public Color color;
		public Vector2 offset;
	}

}
