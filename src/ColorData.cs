/*
 * Holds a color as four integer channels on a 0–255 scale for JSON, converting to and from Unity
 * Color floats in 0–1.
 */
using static Data;
using UnityEngine;

//这是和JSON文件对应的类
public class ColorData
{
	
	public int r;
	public int g;
	public int b;
	public int a;
	public ColorData()
	{
		
	}

	public ColorData(int r,int g,int b,int a=255)
	{
		this.r=r;
		this.g=g;
		this.b=b;
		this.a=a;
	}

	public static ColorData Create(Color c)
	{
		ColorData cd=new ColorData();
		cd.Set(c);

		return cd;
	}

	public void Set(Color c)
	{
		// The cast truncates instead of rounding, so a channel of 0.5 becomes 127, not 128.
		r=(int)(255*c.r);
		g=(int)(255*c.g);
		b=(int)(255*c.b);
		a=(int)(255*c.a);
	}

	public Color ToColor()
	{
		Color c=new Color(r/255f,g/255f,b/255f,a/255f);
		return c;
	}
}
