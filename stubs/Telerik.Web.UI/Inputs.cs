// Stands in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): text, numeric, masked and date inputs, buttons, labels, editor, image and upload controls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>Text box with a placeholder (EmptyMessage).</summary>
    public class RadTextBox : TextBox
    {
        public string EmptyMessage { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter w)
        {
            base.AddAttributesToRender(w);
            if (!string.IsNullOrEmpty(EmptyMessage)) w.AddAttribute("placeholder", EmptyMessage);
        }

        /// <summary>Multi-line, the textarea holds a line break (which a browser drops) and the text, without the indentation Mono's TextBox writes after that line break.</summary>
        protected override void Render(HtmlTextWriter w)
        {
            if (TextMode != TextBoxMode.MultiLine) { base.Render(w); return; }
            RenderBeginTag(w);
            HttpUtility.HtmlEncode(Environment.NewLine + Text, w);
            RenderEndTag(w);
        }
    }

    public class NumberFormat
    {
        public int DecimalDigits { get; set; } = 2;
    }

    /// <summary>Numeric input: Value is the text read as a number, kept between MinValue and MaxValue.</summary>
    public class RadNumericTextBox : RadTextBox
    {
        public double MinValue { get; set; } = -70368744177664;
        public double MaxValue { get; set; } = 70368744177664;
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
        public NumberFormat NumberFormat { get; } = new NumberFormat();

        public double? Value
        {
            get
            {
                double d;
                if (!double.TryParse(Text, NumberStyles.Any, Culture, out d)) return null;
                return Math.Max(MinValue, Math.Min(MaxValue, d));
            }
            set { Text = value.HasValue ? Math.Round(value.Value, NumberFormat.DecimalDigits).ToString("F" + NumberFormat.DecimalDigits, Culture) : ""; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter w)
        {
            base.AddAttributesToRender(w);
            w.AddAttribute("inputmode", "decimal");
        }
    }

    /// <summary>Input with a mask (# digit, L letter, a letter or digit, &amp; any, &lt;x|y&gt; one of the listed entries); Text is the entry without the mask's literals.</summary>
    public class RadMaskedTextBox : RadTextBox
    {
        public string Mask { get { return (string)ViewState["Mask"] ?? ""; } set { ViewState["Mask"] = value; } }

        static bool Slot(char m) { return m == '#' || m == 'L' || m == 'l' || m == 'a' || m == 'A' || m == '&' || m == '9'; }

        /// <summary>The mask's parts: a literal (null options, not a slot), a one-character slot, or an enumeration's options.</summary>
        List<Tuple<char, string[]>> Parts()
        {
            var parts = new List<Tuple<char, string[]>>();
            for (int i = 0; i < Mask.Length; i++)
            {
                int close = Mask[i] == '<' ? Mask.IndexOf('>', i) : -1;
                if (close > i) { parts.Add(Tuple.Create('<', Mask.Substring(i + 1, close - i - 1).Split('|'))); i = close; }
                else parts.Add(Tuple.Create(Mask[i], (string[])null));
            }
            return parts;
        }

        /// <summary>The length of the part's entry at position at of text, or -1 when it takes none.</summary>
        static int Take(Tuple<char, string[]> part, string text, int at)
        {
            if (part.Item2 != null)
                return part.Item2.Where(o => o.Length > 0 && string.Compare(text, at, o, 0, o.Length, StringComparison.OrdinalIgnoreCase) == 0).Select(o => o.Length).DefaultIfEmpty(-1).Max();
            return Slot(part.Item1) && at < text.Length ? 1 : -1;
        }

        public string TextWithLiterals
        {
            get
            {
                if (string.IsNullOrEmpty(Mask)) return Text;
                var sb = new StringBuilder();
                int i = 0;
                foreach (var part in Parts())
                {
                    if (part.Item2 == null && !Slot(part.Item1)) { sb.Append(part.Item1); if (i < Text.Length && Text[i] == part.Item1) i++; continue; }
                    int n = Take(part, Text, i);
                    if (n < 0) break;
                    sb.Append(Text, i, n);
                    i += n;
                }
                return sb.ToString();
            }
        }

        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || string.IsNullOrEmpty(Mask)) return base.LoadPostData(postDataKey, postCollection);
            posted = posted.Replace("_", "");
            var raw = new StringBuilder();
            int at = 0;
            foreach (var part in Parts())
            {
                if (at >= posted.Length) break;
                if (part.Item2 == null && !Slot(part.Item1)) { if (posted[at] == part.Item1) at++; continue; }
                int n = Take(part, posted, at);
                if (n < 0) break;
                raw.Append(posted, at, n);
                at += n;
            }
            string text = raw.ToString();
            bool changed = text != Text;
            Text = text;
            return changed;
        }

        protected override void Render(HtmlTextWriter w)
        {
            string raw = Text;
            Text = TextWithLiterals;
            base.Render(w);
            Text = raw;
        }
    }

    /// <summary>Push button posting back Click and Command; Value travels with it.</summary>
    public class RadButton : Button
    {
        public string Value { get { return (string)ViewState["Value"] ?? ""; } set { ViewState["Value"] = value; } }
    }

    public class RadLabel : Label { }

    public class SelectedDateChangedEventArgs : EventArgs
    {
        public SelectedDateChangedEventArgs(DateTime? newDate) { NewDate = newDate; }
        public DateTime? NewDate { get; private set; }
    }
    public delegate void SelectedDateChangedEventHandler(object sender, SelectedDateChangedEventArgs e);

    /// <summary>Calendar: a native date input whose posted day becomes SelectedDate (DateTime.MinValue while none is chosen).</summary>
    public class RadCalendar : WebControl, IPostBackDataHandler
    {
        public DateTime SelectedDate
        {
            get { return (DateTime?)ViewState["SelectedDate"] ?? DateTime.MinValue; }
            set { ViewState["SelectedDate"] = value; }
        }
        public DateTime FocusedDate { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection post)
        {
            string v = post[UniqueID];
            if (v == null) return false;
            DateTime d;
            DateTime old = SelectedDate;
            SelectedDate = DateTime.TryParseExact(v, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue;
            return old != SelectedDate;
        }

        /// <summary>
        /// Nothing is raised here when the posted day changes, whereas Telerik's RadCalendar raises
        /// its SelectionChanged event after a new selection is posted back.
        /// </summary>
        public void RaisePostDataChangedEvent() { }

        protected override void Render(HtmlTextWriter w)
        {
            w.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            w.AddAttribute(HtmlTextWriterAttribute.Type, "date");
            w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            w.AddAttribute(HtmlTextWriterAttribute.Value, SelectedDate == DateTime.MinValue ? "" : SelectedDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
        }
    }

    /// <summary>Date picker posting an ISO date from a native date input.</summary>
    public class RadDatePicker : WebControl, IPostBackDataHandler
    {
        DateTime? _old;
        protected virtual string InputType { get { return "date"; } }
        protected virtual string WireFormat { get { return "yyyy-MM-dd"; } }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)ViewState["SelectedDate"]; }
            set { ViewState["SelectedDate"] = value; }
        }
        public object DbSelectedDate
        {
            get { return SelectedDate; }
            set { SelectedDate = value == null || value == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(value); }
        }
        public DateTime MinDate { get; set; } = new DateTime(1980, 1, 1);
        public DateTime MaxDate { get; set; } = new DateTime(2099, 12, 31);
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
        public RadCalendar Calendar { get; } = new RadCalendar();
        public bool AutoPostBack { get; set; }
        public event SelectedDateChangedEventHandler SelectedDateChanged;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.RegisterRequiresPostBack(this);
        }

        public virtual bool LoadPostData(string postDataKey, NameValueCollection post)
        {
            string v = post[UniqueID];
            if (v == null) return false;
            _old = SelectedDate;
            DateTime d;
            DateTime? value = DateTime.TryParse(v, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : (DateTime?)null;
            if (value.HasValue && (value < MinDate || value > MaxDate)) value = null;
            Merge(value);
            return _old != SelectedDate;
        }

        protected virtual void Merge(DateTime? value) { SelectedDate = value; }

        public void RaisePostDataChangedEvent()
        {
            if (SelectedDateChanged != null) SelectedDateChanged(this, new SelectedDateChangedEventArgs(SelectedDate));
        }

        protected override void Render(HtmlTextWriter w)
        {
            w.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            w.AddAttribute(HtmlTextWriterAttribute.Type, InputType);
            w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            w.AddAttribute(HtmlTextWriterAttribute.Value, SelectedDate.HasValue ? SelectedDate.Value.ToString(WireFormat, CultureInfo.InvariantCulture) : "");
            if (InputType != "time")
            {
                w.AddAttribute("min", MinDate.ToString(WireFormat, CultureInfo.InvariantCulture));
                w.AddAttribute("max", MaxDate.ToString(WireFormat, CultureInfo.InvariantCulture));
            }
            if (!Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            if (AutoPostBack) w.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, ""));
            if (!string.IsNullOrEmpty(CssClass)) w.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            if (!Width.IsEmpty) w.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString());
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
        }
    }

    public class RadDateTimePicker : RadDatePicker
    {
        protected override string InputType { get { return "datetime-local"; } }
        protected override string WireFormat { get { return "yyyy-MM-ddTHH:mm"; } }
    }

    /// <summary>Time picker; the posted time keeps the date part of the current value.</summary>
    public class RadTimePicker : RadDatePicker
    {
        protected override string InputType { get { return "time"; } }
        protected override string WireFormat { get { return "HH:mm"; } }
        public TimeSpan? SelectedTime
        {
            get { return SelectedDate.HasValue ? SelectedDate.Value.TimeOfDay : (TimeSpan?)null; }
            set { SelectedDate = value.HasValue ? (SelectedDate ?? DateTime.Today).Date + value.Value : (DateTime?)null; }
        }

        protected override void Merge(DateTime? value)
        {
            SelectedDate = value.HasValue ? (SelectedDate ?? DateTime.Today).Date + value.Value.TimeOfDay : (DateTime?)null;
        }
    }

    /// <summary>HTML editor stand-in: a text area holding the HTML content.</summary>
    public class RadEditor : WebControl, IPostBackDataHandler
    {
        public string Content { get { return (string)ViewState["Content"] ?? ""; } set { ViewState["Content"] = value; } }
        public event EventHandler TextChanged;

        protected override void OnPreRender(EventArgs e) { base.OnPreRender(e); Page.RegisterRequiresPostBack(this); }

        public bool LoadPostData(string postDataKey, NameValueCollection post)
        {
            string v = post[UniqueID];
            if (v == null || v == Content) return false;
            Content = v;
            return true;
        }

        public void RaisePostDataChangedEvent() { if (TextChanged != null) TextChanged(this, EventArgs.Empty); }

        protected override void Render(HtmlTextWriter w)
        {
            w.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            w.AddAttribute(HtmlTextWriterAttribute.Rows, "15");
            w.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.IsEmpty ? "100%" : Width.ToString());
            if (!Height.IsEmpty) w.AddStyleAttribute(HtmlTextWriterStyle.Height, Height.ToString());
            if (!Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            w.RenderBeginTag(HtmlTextWriterTag.Textarea);
            w.WriteEncodedText(Content);
            w.RenderEndTag();
        }
    }

    /// <summary>Image from bytes, rendered as a data URI.</summary>
    public class RadBinaryImage : Image
    {
        public byte[] DataValue { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (DataValue != null && DataValue.Length > 0) ImageUrl = "data:image/png;base64," + Convert.ToBase64String(DataValue);
        }
    }

    /// <summary>A file posted with the form.</summary>
    public class UploadedFile
    {
        readonly HttpPostedFile _file;
        internal UploadedFile(HttpPostedFile file) { _file = file; }
        public string FileName { get { return _file.FileName; } }
        public string GetName() { return Path.GetFileName(FileName.Replace('\\', '/')); }
        public string GetNameWithoutExtension() { return Path.GetFileNameWithoutExtension(GetName()); }
        public string GetExtension() { return Path.GetExtension(GetName()); }
        public void SaveAs(string fileName) { SaveAs(fileName, true); }

        public void SaveAs(string fileName, bool overwrite)
        {
            if (!overwrite && File.Exists(fileName)) throw new IOException("The file '" + fileName + "' already exists.");
            _file.SaveAs(fileName);
        }
    }

    public class UploadedFileCollection : List<UploadedFile>
    {
        internal UploadedFileCollection(IEnumerable<UploadedFile> files) : base(files) { }
    }

    public class ValidateFileEventArgs : EventArgs
    {
        public ValidateFileEventArgs(UploadedFile file) { UploadedFile = file; IsValid = true; }
        public UploadedFile UploadedFile { get; private set; }
        public bool IsValid { get; set; }
    }
    public delegate void ValidateFileEventHandler(object sender, ValidateFileEventArgs e);

    /// <summary>
    /// File input(s) of the form. UploadedFiles holds the posted files that pass ValidatingFile.
    /// </summary>
    public class RadUpload : WebControl
    {
        UploadedFileCollection _files;
        public int MaxFileInputsCount { get; set; }
        public int InitialFileInputsCount { get; set; } = 1;
        public event ValidateFileEventHandler ValidatingFile;

        public UploadedFileCollection UploadedFiles
        {
            get
            {
                if (_files != null) return _files;
                var files = new List<UploadedFile>();
                HttpRequest request = Context == null ? null : Context.Request;
                if (request != null && Page != null && Page.IsPostBack)
                    for (int i = 0; i < request.Files.Count; i++)
                    {
                        if (request.Files.GetKey(i) != UniqueID) continue;
                        HttpPostedFile f = request.Files[i];
                        if (f == null || f.ContentLength == 0 && f.FileName == "") continue;
                        var u = new UploadedFile(f);
                        if (Valid(u)) files.Add(u);
                    }
                return _files = new UploadedFileCollection(files);
            }
        }

        bool Valid(UploadedFile f)
        {
            var e = new ValidateFileEventArgs(f);
            if (ValidatingFile != null) ValidatingFile(this, e);
            return e.IsValid;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page.Form != null) Page.Form.Enctype = "multipart/form-data";
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            // MaxFileInputsCount is read nowhere, and the inputs come with no add or remove
            // buttons. Only the InitialFileInputsCount inputs (at least one) are written, unlike
            // Telerik's RadUpload, which lets the user add inputs up to MaxFileInputsCount.
            int count = Math.Max(1, InitialFileInputsCount);
            for (int i = 0; i < count; i++)
            {
                w.AddAttribute(HtmlTextWriterAttribute.Type, "file");
                w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                if (!Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                w.RenderBeginTag(HtmlTextWriterTag.Input);
                w.RenderEndTag();
                w.WriteBreak();
            }
        }
    }

    /// <summary>Same as RadUpload here: files arrive with the form's postback.</summary>
    public class RadAsyncUpload : RadUpload
    {
        public bool ManualUpload { get; set; }
    }

    /// <summary>Progress reporting of long operations; the current one lives with the request.</summary>
    [Serializable]
    public class RadProgressContext
    {
        /// <summary>
        /// The context is kept in HttpContext.Items, so it lasts only for the current request, and
        /// outside a request each call gives a new, unstored instance. Nothing in this stub reads
        /// its values, whereas Telerik shows them in the browser through RadProgressManager and
        /// RadProgressArea while the request runs.
        /// </summary>
        public static RadProgressContext Current
        {
            get
            {
                var ctx = HttpContext.Current;
                if (ctx == null) return new RadProgressContext();
                var c = ctx.Items[typeof(RadProgressContext)] as RadProgressContext;
                if (c == null) ctx.Items[typeof(RadProgressContext)] = c = new RadProgressContext();
                return c;
            }
        }

        public object SecondaryTotal { get; set; }
        public object SecondaryValue { get; set; }
        public string CurrentOperationText { get; set; }
    }

    /// <summary>Progress display shells: progress is reported through RadProgressContext only.</summary>
    public class RadProgressManager : WebControl
    {
        /// <summary>
        /// Writes no markup and no client script, unlike Telerik's RadProgressManager, which
        /// renders the script that polls the server for progress.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) { }
    }

    public class RadProgressArea : WebControl
    {
        /// <summary>
        /// Renders nothing, so no progress dialog appears, whereas Telerik's RadProgressArea
        /// displays the progress values and the current operation text.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) { }
    }
}
