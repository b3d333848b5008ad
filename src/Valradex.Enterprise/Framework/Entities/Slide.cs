/*
 * A slide or embedded media item sent by the API. Equality, hashing and ordering all depend on Key
 * alone, so slides can be used in sets, dictionaries and sorted lists by key. The boolean flags
 * record the content kind, and MakeLiveDemo sets the related ones together. Preload starts loading
 * the large image through the request cache.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;

namespace Valradex.Enterprise.Framework.Entities
{
    [DataContract]
    public class Slide : IComparable<Slide>
    {
        [DataMember(Name = "key")]
        public String Key { get; set; }

        [DataMember(Name = "slide")]
        public String SlideKey { get; set; }

        [DataMember(Name = "document")]
        public String Document { get; set; }

        [DataMember(Name = "type")]
        public String Type { get; set; }

        [DataMember(Name = "is_slide")]
        public Boolean IsSlide { get; set; }

        [DataMember(Name = "is_live_demo")]
        public Boolean IsLiveDemo { get; set; }

        [DataMember(Name = "is_video")]
        public Boolean IsVideo { get; set; }

        [DataMember(Name = "is_youtube_video")]
        public Boolean IsYoutubeVideo { get; set; }

        [DataMember(Name = "is_vimeo_video")]
        public Boolean IsVimeoVideo { get; set; }

        [DataMember(Name = "is_webpage")]
        public Boolean IsWebpage { get; set; }

        [DataMember(Name = "url")]
        public String Url { get; set; }

        [DataMember(Name = "number")]
        public Int32 Number { get; set; }

        [DataMember(Name = "hidden")]
        public Boolean Hidden { get; set; }

        [DataMember(Name = "small_image_url")]
        public String SmallImageUrl { get; set; }

        [DataMember(Name = "medium_image_url")]
        public String MediumImageUrl { get; set; }

        [DataMember(Name = "large_image_url")]
        public String LargeImageUrl { get; set; }

        [DataMember(Name = "notes")]
        public String Notes { get; set; }

        /// <summary>
        /// Nullable so that an absent or null size stays null instead of reading as 0.
        /// </summary>
        [DataMember(Name = "width")]
        public Int32? Width { get; set; }

        [DataMember(Name = "height")]
        public Int32? Height { get; set; }

        [DataMember(Name = "description")]
        public String Description { get; set; }

        [DataMember(Name = "url_mp4")]
        public String Mp4Url { get; set; }

        [DataMember(Name = "url_webm")]
        public String WebMUrl { get; set; }

        [DataMember(Name = "poster_url")]
        public String PosterUrl { get; set; }

        /// <summary>
        /// Null when the reply has no "hotspots" key.
        /// </summary>
        [DataMember(Name = "hotspots")]
        public List<SlideHotspot> Hotspots { get; set; }

        /// <summary>
        /// This must agree with Equals, which also uses Key only. A null Key throws
        /// NullReferenceException here.
        /// </summary>
        public override int GetHashCode() => Key.GetHashCode();

        /// <summary>
        /// Compares case-insensitively with the invariant culture, so "abc" and "ABC" compare as 0
        /// even though Equals, which is case-sensitive, calls them different.
        /// </summary>
        public int CompareTo(Slide other) => String.Compare(Key, other.Key, StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Uses ordinal string ==, so two slides that both have a null Key are equal.
        /// </summary>
        public override bool Equals(object obj) => obj is Slide && ((Slide) obj).Key == Key;

        /// <summary>
        /// Changes Type and both flags in one step, so a slide no longer reads as a webpage and a
        /// live demo at once. The other flags are left as they were.
        /// </summary>
        public void MakeLiveDemo()
        {
            Type = "live-demo";
            IsWebpage = false;
            IsLiveDemo = true;
        }

        /// <summary>
        /// LargeImageUrl must be an absolute URI; otherwise new Uri throws. The image object is not
        /// kept, so any lasting effect comes only from the request cache policy set below.
        /// </summary>
        public void Preload()
        {
            var image = new BitmapImage();

            image.BeginInit();

            image.UriSource = new Uri(LargeImageUrl);
            image.UriCachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.Default);

            image.EndInit();
        }
    }
}
