/*
 * Classes here map XML elements and attributes onto properties for System.Xml.Serialization's
 * XmlSerializer: [XmlText] takes an element's text content, [XmlAttribute] an attribute, and
 * [XmlElement] a child element. Array properties marked [XmlElement] collect every repeated child
 * of that name directly under the parent with no wrapping element, so several Impression elements
 * inside InLine fill Impressions. MediaFiles, Creatives, CompanionAds and Extensions serve as the
 * wrapper elements for their own repeated children.
 */
using System;
using System.Xml.Serialization;

namespace EvnoRa {

public class AdSystem { 
	
	[XmlAttribute("version")]
	public string Version { get; set; }
	[XmlText]
	public string Text { get; set; }
}

public class AdTitle { 
	
	[XmlText]
	public string Text { get; set; }
}

public class Impression { 
	
	[XmlText]
	public string URL { get; set; }
}

public class Error { 
	
	[XmlText]
	public string Text { get; set; }
}


public class InLine { 
	
	[XmlElement("AdSystem")]
	public AdSystem AdSystem { get; set; }
	[XmlElement("AdTitle")]
	public AdTitle AdTitle { get; set; }
	[XmlElement("Error")]
	public Error Error { get; set; }
	[XmlElement("Impression")]
	public Impression[] Impressions { get; set; }
	[XmlElement("Creatives")]
	public Creatives Creatives { get; set; }
	[XmlElement("Extensions")]
	public Extensions Extensions { get; set; }
}

public class AdParameter { 
	
	[XmlText]
	public string Text { get; set; }
}

public class MediaFiles {
	
	[XmlElement("MediaFile")]
	public MediaFile[] MediaFile { get; set; }
}


public class ClickThrough { 
	
	[XmlText]
	public string Text { get; set; }
}

public class ClickTracking { 
	
	[XmlText]
	public string Text { get; set; }
}

public class CustomClick { 
	
	[XmlText]
	public string Text { get; set; }
}

public class AltText { 
	
	[XmlText]
	public string Text { get; set; }
}

public class CompanionAds {
	
	[XmlElement("Companion")]
	public Companion[] Companions { get; set; }
}

public class Creatives {
	
	[XmlElement("Creative")]
	public Creative[] Creative { get; set; }
}


public class Extension {
	
	[XmlAttribute("type")]
	public string Type { get; set; }
	[XmlText]
	public string Value { get; set; }
}

public class Extensions {
	
	[XmlElement("Extension")]
	public Extension[] Extension { get; set; }
}

public class Ad {
	
	[XmlAttribute("id")]
	public string Id { get; set; }
	/// <summary>
	/// Both InLine and Wrapper children are collected, so one Ad element may carry either kind, or
	/// several of each.
	/// </summary>
	[XmlElement("InLine")]
	public InLine[] InLines { get; set; }
	[XmlElement("Wrapper")]
	public Wrapper[] Wrappers { get; set; }
}

}
