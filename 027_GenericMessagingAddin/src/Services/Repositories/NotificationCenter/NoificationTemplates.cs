/*
 * Maps a toast XML document onto objects for XmlSerializer. The root toast element carries launch
 * and activationType attributes, a visual element holding one binding, and an actions wrapper of
 * action items. The binding holds repeated text and image elements plus a group whose single
 * subgroup holds one text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GenericMessagingAddin.Services.Repositories.NotificationCenter
{
    [XmlRoot(ElementName = "toast")]
    public class Toast
    {
        [XmlElement(ElementName = "visual")]
        public TemplateDataVisual Visual;
        [XmlAttribute("launch")]
        public string Launch;
        [XmlAttribute("activationType")]
        public string ActivationType;
        /// <summary>
        /// XmlArray with XmlArrayItem expects a wrapping actions element that has one action child
        /// per array entry, unlike the flat lists in Binding.
        /// </summary>
        [XmlArray("actions")]
        [XmlArrayItem("action")]
        public TemplateDataActions[] Actions;
    }

    public class TemplateDataActions
    {
        [XmlAttribute("activationType")]
        public string Type { get; set; }
        [XmlAttribute("content")]
        public string Content { get; set; }
        [XmlAttribute("arguments")]
        public string Arguments { get; set; }
    }

    public class TemplateDataVisual
    {
        [XmlElement(ElementName = "binding")]
        public Binding Binding { get; set; }
    }

    public class Binding
    {
        /// <summary>
        /// XmlElement on a list maps each repeated sibling text element to one entry with no
        /// wrapping element, and the element order is kept.
        /// </summary>
        [XmlElement(ElementName = "text")]
        public List<string> Texts { get; set; }
        [XmlElement(ElementName = "image")]
        public List<Image> Images {get; set; }
        [XmlElement(ElementName = "group")]
        public Group Group { get; set; }

    }

    public class Group
    {
        [XmlElement(ElementName = "subgroup")]
        public SubGroup SubGroup { get; set; }
    }

    public class SubGroup
    {
        [XmlElement(ElementName = "text")]
        public string Text { get; set; }
    }
}
