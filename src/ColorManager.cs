/*
 * Holds static eight-entry color palettes that share one theme order, so a single index picks
 * matching colors from each array. makeColor reads that index from Vars.colorNum and splits the
 * distance between the theme's minColor and maxColor into endNum equal per-channel steps. It
 * stores those steps in r, g, b and stepColor. All state is static and shared by every caller.
 */
using UnityEngine;

class ColorManager
{
	public static int startNum =0;
	/// <summary>
	/// Number of steps makeColor divides the min-to-max range into; it starts at 0, so it must be
	/// set to a nonzero count before makeColor runs.
	/// </summary>
	public static int endNum =0;

	/// <summary>
	/// Lighter end of each theme's gradient; entry i pairs with entry i of maxColor, and both must
	/// stay the same length and order.
	/// </summary>
	public static Color[] minColor = new Color[]{
		new Color(144.0f/255.0f,157.0f/255.0f,183.0f/255.0f,1),//gray blue
		new Color(210.0f/255.0f,160.0f/255.0f,140.0f/255.0f,1),//orange
		new Color(232.0f/255.0f,184.0f/255.0f,240.0f/255.0f,1),//pink
		new Color(193.0f/255.0f,206.0f/255.0f,73.0f/255.0f,1),//asparagus
		new Color(168.0f/255.0f,168.0f/255.0f,168.0f/255.0f,1),//smoke
		new Color(144.0f/255.0f,182.0f/255.0f,171.0f/255.0f,1),//turquoise
		new Color(255.0f/255.0f,159.0f/255.0f,170.0f/255.0f,1),//coral
		new Color(147.0f/255.0f,154.0f/255.0f,116.0f/255.0f,1),//thyme
	};

	/// <summary>
	/// Darker end of each theme's gradient, the target that stepColor moves toward from minColor.
	/// </summary>
	public static Color[] maxColor = new Color[]{
		new Color(53.0f/255.0f,79.0f/255.0f,130.0f/255.0f,1),//gray blue
		new Color(140.0f/255.0f,70.0f/255.0f,40.0f/255.0f,1),//orange
		new Color(144.0f/255.0f,39.0f/255.0f,133.0f/255.0f,1),//pink
		new Color(73.0f/255.0f,81.0f/255.0f,60.0f/255.0f,1),// asparagus
		new Color(68.0f/255.0f,68.0f/255.0f,68.0f/255.0f,1),//smoke
		new Color(13.0f/255.0f,73.0f/255.0f,56.0f/255.0f,1),//turquoise
		new Color(92.0f/255.0f,5.0f/255.0f,14.0f/255.0f,1),//coral
		new Color(66.0f/255.0f,54.0f/255.0f,6.0f/255.0f,1),//thyme
	};

	/// <summary>
	/// Same theme order with alpha 0.6, so these colors draw partly see-through.
	/// </summary>
	public static Color[] bgColor = new Color[]{
		new Color(45.0f/255.0f,71.0f/255.0f,77.0f/255.0f,0.6f),//gray blue
		new Color(140.0f/255.0f,70.0f/255.0f,40.0f/255.0f,0.6f),//orange
		new Color(144.0f/255.0f,39.0f/255.0f,133.0f/255.0f,0.6f),//pink
		new Color(73.0f/255.0f,81.0f/255.0f,60.0f/255.0f,0.6f),//asparagus
		new Color(68.0f/255.0f,68.0f/255.0f,68.0f/255.0f,0.6f),//smoke
		new Color(13.0f/255.0f,73.0f/255.0f,56.0f/255.0f,0.6f),//turquoise
		new Color(92.0f/255.0f,5.0f/255.0f,14.0f/255.0f,0.6f),//coral
		new Color(66.0f/255.0f,54.0f/255.0f,6.0f/255.0f,0.6f),//thyme
	};

	public static Color[] ballColor = new Color[]{
		new Color(255.0f/255.0f,195.0f/255.0f,63.0f/255.0f,0.85f),//gray blue
		new Color(128.0f/255.0f,212.0f/255.0f,255.0f/255.0f,0.85f),//orange
		new Color(143.0f/255.0f,227.0f/255.0f,221.0f/255.0f,0.85f),//pink
		new Color(218.0f/255.0f,197.0f/255.0f,255.0f/255.0f,0.85f),//asparagus
		new Color(229.0f/255.0f,234.0f/255.0f,178.0f/255.0f,0.85f),//smoke
		new Color(255.0f/255.0f,195.0f/255.0f,63.0f/255.0f,0.85f),//turquoise
		new Color(152.0f/255.0f,244.0f/255.0f,204.0f/255.0f,0.85f),//coral
		new Color(239.0f/255.0f,163.0f/255.0f,255.0f/255.0f,0.85f),//thyme
	};

	public static Color[] scoreColor = new Color[]{
		new Color(122.0f/255.0f,171.0f/255.0f,197.0f/255.0f,1),//gray blue
		new Color(210.0f/255.0f,160.0f/255.0f,140.0f/255.0f,1),//orange
		new Color(232.0f/255.0f,184.0f/255.0f,240.0f/255.0f,1),//pink
		new Color(193.0f/255.0f,206.0f/255.0f,73.0f/255.0f,1),//asparagus
		new Color(168.0f/255.0f,168.0f/255.0f,168.0f/255.0f,1),//smoke
		new Color(144.0f/255.0f,182.0f/255.0f,171.0f/255.0f,1),//turquoise
		new Color(255.0f/255.0f,159.0f/255.0f,170.0f/255.0f,1),//coral
		new Color(147.0f/255.0f,154.0f/255.0f,116.0f/255.0f,1),//thyme
	};

	/// <summary>
	/// Per-step delta filled in by makeColor; its alpha is 0, so adding it to a color leaves that
	/// color's alpha unchanged.
	/// </summary>
	public static Color stepColor = new Color(0.0f/255.0f,0.0f/255.0f,0.0f/255.0f,1);
	public static float r = 0.0f;
	public static float g = 0.0f;
	public static float b = 0.0f;

	/// <summary>
	/// For theme 0 with endNum 10, red goes from 144/255 to 53/255, so r = (-91/255)/10, about
	/// -0.0357 per step; channels that darken give negative steps.
	/// </summary>
	public static void makeColor(){
		r = (maxColor[Vars.colorNum].r - minColor[Vars.colorNum].r) / endNum;
		g = (maxColor[Vars.colorNum].g - minColor[Vars.colorNum].g) / endNum;
		b = (maxColor[Vars.colorNum].b - minColor[Vars.colorNum].b) / endNum;
		stepColor = new Color(r,g,b,0);
	}
}
