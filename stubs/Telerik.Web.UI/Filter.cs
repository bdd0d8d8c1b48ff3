// Stands in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): RadFilter, its expression tree, field editors and query providers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Imitates Telerik's RadFilter with standard Web Forms controls. The expression tree is
    /// rebuilt on each request as nested lists of drop-downs, text boxes and link buttons, and each
    /// condition gets its own copy of the matching field editor. The tree travels in view state as
    /// base64 JSON. On a postback, Read pulls the posted field, function and values into it once,
    /// and commands bubbled up from the buttons change the tree and rebuild the controls. Apply
    /// raises ApplyExpressions and, when FilterContainerID names a RadGrid, sets its
    /// FilterExpression from RadFilterSqlQueryProvider and rebinds it.
    /// </summary>
    public enum RadFilterGroupOperation { And, Or, NotAnd, NotOr }
    public enum RadFilterFunction
    {
        Contains, DoesNotContain, StartsWith, EndsWith, EqualTo, NotEqualTo, GreaterThan, LessThan,
        GreaterThanOrEqualTo, LessThanOrEqualTo, Between, NotBetween, IsEmpty, NotIsEmpty, IsNull, NotIsNull
    }

    public abstract class RadFilterExpression
    {
        public RadFilterGroupExpression OwnerGroup { get; internal set; }
    }

    /// <summary>A group of expressions joined by AND or OR (optionally negated).</summary>
    public class RadFilterGroupExpression : RadFilterExpression
    {
        readonly ExpressionList _expressions;
        public RadFilterGroupExpression() { _expressions = new ExpressionList(this); }
        public RadFilterGroupOperation GroupOperation { get; set; }
        public IList<RadFilterExpression> Expressions { get { return _expressions; } }
        public void AddExpression(RadFilterExpression expression) { _expressions.Add(expression); }

        class ExpressionList : System.Collections.ObjectModel.Collection<RadFilterExpression>
        {
            readonly RadFilterGroupExpression _owner;
            public ExpressionList(RadFilterGroupExpression owner) { _owner = owner; }
            protected override void InsertItem(int index, RadFilterExpression item) { item.OwnerGroup = _owner; base.InsertItem(index, item); }
        }
    }

    /// <summary>One condition: a field, a function and its value (two for Between).</summary>
    public class RadFilterNonGroupExpression : RadFilterExpression
    {
        public RadFilterNonGroupExpression() { }
        public RadFilterNonGroupExpression(string fieldName, RadFilterFunction function) { FieldName = fieldName; FilterFunction = function; }
        public string FieldName { get; set; }
        public RadFilterFunction FilterFunction { get; set; }
        public object Value { get; set; }
        public object SecondValue { get; set; }
        public Type DataType { get; set; }
    }

    public class RadFilterStartsWithFilterExpression : RadFilterNonGroupExpression
    {
        public RadFilterStartsWithFilterExpression(string fieldName) : base(fieldName, RadFilterFunction.StartsWith) { }
    }
    /// <summary>Editor of a field's value; one copy is made per condition row.</summary>
    public abstract class RadFilterDataFieldEditor
    {
        readonly StateBag _viewState = new StateBag();
        protected StateBag ViewState { get { return _viewState; } }

        public string FieldName { get; set; }
        public string DisplayName { get; set; }
        [TypeConverter(typeof(TypeNameConverter))]
        public Type DataType { get; set; } = typeof(string);
        public string DefaultFilterFunction { get; set; }
        public bool IsSingleValue { get; internal set; } = true;
        public string BetweenDelimeterText { get; set; } = "and";

        protected virtual void CopySettings(RadFilterDataFieldEditor baseEditor)
        {
            FieldName = baseEditor.FieldName;
            DisplayName = baseEditor.DisplayName;
            DataType = baseEditor.DataType;
            DefaultFilterFunction = baseEditor.DefaultFilterFunction;
            BetweenDelimeterText = baseEditor.BetweenDelimeterText;
        }

        public abstract void InitializeEditor(Control container);
        public abstract ArrayList ExtractValues();
        public abstract void SetEditorValues(ArrayList values);

        protected void AddBetweenDelimeterControl(Control container)
        {
            container.Controls.Add(new LiteralControl(" " + System.Web.HttpUtility.HtmlEncode(BetweenDelimeterText) + " "));
        }

        internal RadFilterDataFieldEditor Copy(bool single)
        {
            var copy = (RadFilterDataFieldEditor)Activator.CreateInstance(GetType());
            copy.CopySettings(this);
            copy.IsSingleValue = single;
            return copy;
        }

        internal object Convert(object v)
        {
            string s = v as string;
            if (v == null || s == "") return DataType == typeof(string) ? "" : null;
            try
            {
                Type t = Nullable.GetUnderlyingType(DataType) ?? DataType;
                return System.Convert.ChangeType(v, t, CultureInfo.CurrentCulture);
            }
            catch (Exception) { return s; }
        }
    }

    /// <summary>Editor of one or two text boxes (two for Between).</summary>
    public abstract class RadFilterTextBoxEditorBase : RadFilterDataFieldEditor
    {
        TextBox _one, _two;
        protected virtual string InputType { get { return "text"; } }

        public override void InitializeEditor(Control container)
        {
            _one = new TextBox { ID = "v1" };
            if (InputType != "text") _one.Attributes["type"] = InputType;
            container.Controls.Add(_one);
            if (IsSingleValue) return;
            AddBetweenDelimeterControl(container);
            _two = new TextBox { ID = "v2" };
            if (InputType != "text") _two.Attributes["type"] = InputType;
            container.Controls.Add(_two);
        }

        public override ArrayList ExtractValues()
        {
            var a = new ArrayList { Convert(_one.Text) };
            if (_two != null) a.Add(Convert(_two.Text));
            return a;
        }

        public override void SetEditorValues(ArrayList values)
        {
            if (values.Count > 0) _one.Text = Text(values[0]);
            if (values.Count > 1 && _two != null) _two.Text = Text(values[1]);
        }

        protected virtual string Text(object v) { return System.Convert.ToString(v, CultureInfo.CurrentCulture); }
    }

    public class RadFilterTextFieldEditor : RadFilterTextBoxEditorBase { }
    /// <summary>
    /// Telerik's numeric editor is a RadNumericTextBox, but this stub gives a plain text box. Its
    /// text is converted to double by Convert when values are extracted, and the raw text is kept
    /// when that conversion fails.
    /// </summary>
    public class RadFilterNumericFieldEditor : RadFilterTextBoxEditorBase
    {
        public RadFilterNumericFieldEditor() { DataType = typeof(double); }
    }
    /// <summary>
    /// Telerik's date editor is a RadDatePicker, but this stub gives a plain input of type date.
    /// That input exchanges its value as yyyy-MM-dd, which is why Text formats a DateTime that way.
    /// </summary>
    public class RadFilterDateFieldEditor : RadFilterTextBoxEditorBase
    {
        public RadFilterDateFieldEditor() { DataType = typeof(DateTime); }
        protected override string InputType { get { return "date"; } }
        protected override string Text(object v) { return v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd") : base.Text(v); }
    }

    public class RadFilterBooleanFieldEditor : RadFilterDataFieldEditor
    {
        CheckBox _box;
        public RadFilterBooleanFieldEditor() { DataType = typeof(bool); }
        public override void InitializeEditor(Control container) { container.Controls.Add(_box = new CheckBox { ID = "v1" }); }
        public override ArrayList ExtractValues() { return new ArrayList { _box.Checked }; }
        public override void SetEditorValues(ArrayList values) { _box.Checked = values.Count > 0 && values[0] is bool && (bool)values[0]; }
    }

    public abstract class RadFilterExpressionItem : WebControl, INamingContainer
    {
        protected RadFilterExpressionItem() : base(HtmlTextWriterTag.Li) { }
        public RadFilterGroupExpressionItem OwnerGroup { get; internal set; }
        public RadFilter OwnerFilter { get; internal set; }
        internal abstract void Read();
    }

    public class RadFilterGroupExpressionItem : RadFilterExpressionItem
    {
        internal DropDownList Operation;
        public RadFilterGroupExpression Expression { get; internal set; }
        public List<RadFilterExpressionItem> ChildItems { get; } = new List<RadFilterExpressionItem>();

        internal override void Read()
        {
            RadFilterGroupOperation op;
            if (Operation != null && Enum.TryParse(Operation.SelectedValue, out op)) Expression.GroupOperation = op;
            foreach (var c in ChildItems) c.Read();
        }
    }

    public class RadFilterSingleExpressionItem : RadFilterExpressionItem
    {
        internal DropDownList Field, Function;
        internal RadFilterDataFieldEditor Editor;
        public RadFilterNonGroupExpression Expression { get; internal set; }
        public string FieldName { get { return Expression.FieldName; } }

        internal override void Read()
        {
            RadFilterFunction fn;
            bool fieldChanged = Field.SelectedValue != Expression.FieldName;
            Expression.FieldName = Field.SelectedValue;
            if (Enum.TryParse(Function.SelectedValue, out fn)) Expression.FilterFunction = fn;
            if (fieldChanged || Editor == null)
            {
                var fe = OwnerFilter.FieldEditors.FirstOrDefault(f => f.FieldName == Expression.FieldName);
                if (fe != null) Expression.DataType = fe.DataType;
                // A new field starts with its editor's default function.
                if (fieldChanged && fe != null && Enum.TryParse(fe.DefaultFilterFunction ?? "", out fn)) Expression.FilterFunction = fn;
                Expression.Value = Expression.SecondValue = null;
                return;
            }
            ArrayList values = Editor.ExtractValues();
            Expression.Value = values.Count > 0 ? values[0] : null;
            Expression.SecondValue = values.Count > 1 ? values[1] : null;
            Expression.DataType = Editor.DataType;
        }
    }

    public class RadFilterApplyExpressionsEventArgs : EventArgs
    {
        public RadFilterApplyExpressionsEventArgs(RadFilterGroupExpression root) { ExpressionRoot = root; }
        public RadFilterGroupExpression ExpressionRoot { get; private set; }
    }

    public class RadFilterCommandEventArgs : EventArgs
    {
        public RadFilterCommandEventArgs(string commandName, object commandArgument, RadFilterExpressionItem item)
        {
            CommandName = commandName; CommandArgument = commandArgument; ExpressionItem = item;
        }
        public string CommandName { get; private set; }
        public object CommandArgument { get; private set; }
        public RadFilterExpressionItem ExpressionItem { get; private set; }
        public bool Canceled { get; set; }
    }

    public class RadFilterExpressionItemCreatedEventArgs : EventArgs
    {
        public RadFilterExpressionItemCreatedEventArgs(RadFilterExpressionItem item) { Item = item; }
        public RadFilterExpressionItem Item { get; private set; }
    }

    /// <summary>
    /// Expression builder: a tree of groups and conditions edited with plain lists and text boxes.
    /// Its buttons post back as ItemCommand (AddExpression, AddGroup, Remove..., Apply); Apply
    /// raises ApplyExpressions. SaveSettings/LoadSettings carry the tree as base64 JSON.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadFilter : WebControl, INamingContainer
    {
        public const string AddExpressionCommandName = "AddExpression";
        public const string AddGroupCommandName = "AddGroup";
        public const string RemoveExpressionCommandName = "RemoveExpression";
        public const string RemoveGroupCommandName = "RemoveGroup";
        public const string ApplyCommandName = "Apply";

        RadFilterGroupExpression _root = new RadFilterGroupExpression();
        RadFilterGroupExpressionItem _rootItem;
        bool _fromState, _read;

        public RadFilter() : base(HtmlTextWriterTag.Div) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<RadFilterDataFieldEditor> FieldEditors { get; } = new List<RadFilterDataFieldEditor>();
        public RadFilterGroupExpression RootGroup { get { return _root; } }
        public string FilterContainerID { get; set; }
        public bool ShowApplyButton { get; set; } = true;

        public event EventHandler<RadFilterApplyExpressionsEventArgs> ApplyExpressions;
        public event EventHandler<RadFilterCommandEventArgs> ItemCommand;
        public event EventHandler<RadFilterExpressionItemCreatedEventArgs> ExpressionItemCreated;

        /// <summary>Takes the posted values into the tree once per request.</summary>
        void Read()
        {
            if (_read || !_fromState || _rootItem == null) return;
            _read = true;
            _rootItem.Read();
        }

        public void FireApplyCommand()
        {
            Read();
            if (ApplyExpressions != null) ApplyExpressions(this, new RadFilterApplyExpressionsEventArgs(_root));
            var grid = string.IsNullOrEmpty(FilterContainerID) ? null : DataHelper.Find(this, FilterContainerID) as RadGrid;
            if (grid == null) return;
            var sql = new RadFilterSqlQueryProvider();
            sql.ProcessGroup(_root);
            grid.MasterTableView.FilterExpression = sql.Result;
            grid.Rebind();
        }

        public void RecreateControl()
        {
            Read();
            _fromState = false;
            ChildControlsCreated = false;
            EnsureChildControls();
        }

        public string SaveSettings()
        {
            Read();
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(ToData(_root))));
        }

        public void LoadSettings(string settings)
        {
            var data = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(Convert.FromBase64String(settings)));
            _root = (RadFilterGroupExpression)FromData(data);
            _read = true;
            _fromState = false;
            ChildControlsCreated = false;
            EnsureChildControls();
        }

        static Dictionary<string, object> ToData(RadFilterExpression e)
        {
            var g = e as RadFilterGroupExpression;
            if (g != null) return new Dictionary<string, object> { { "op", g.GroupOperation.ToString() }, { "items", g.Expressions.Select(ToData).ToArray() } };
            var s = (RadFilterNonGroupExpression)e;
            Type t = s.DataType ?? (s.Value == null ? typeof(string) : s.Value.GetType());
            return new Dictionary<string, object>
            {
                { "f", s.FieldName }, { "fn", s.FilterFunction.ToString() }, { "t", t.FullName },
                { "v", Invariant(s.Value) }, { "v2", Invariant(s.SecondValue) }
            };
        }

        static string Invariant(object v) { return v is DateTime ? ((DateTime)v).ToString("o") : Convert.ToString(v, CultureInfo.InvariantCulture); }

        static RadFilterExpression FromData(Dictionary<string, object> d)
        {
            if (d.ContainsKey("items"))
            {
                var g = new RadFilterGroupExpression { GroupOperation = (RadFilterGroupOperation)Enum.Parse(typeof(RadFilterGroupOperation), (string)d["op"]) };
                foreach (Dictionary<string, object> c in (ArrayList)d["items"]) g.AddExpression(FromData(c));
                return g;
            }
            Type t = Type.GetType((string)d["t"]) ?? typeof(string);
            Func<object, object> value = o =>
            {
                string s = o as string;
                if (s == null) return null;
                if (t == typeof(string)) return s;
                if (s == "") return null;
                try { return t == typeof(DateTime) ? DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : Convert.ChangeType(s, t, CultureInfo.InvariantCulture); }
                catch (Exception) { return s; }
            };
            return new RadFilterNonGroupExpression((string)d["f"], (RadFilterFunction)Enum.Parse(typeof(RadFilterFunction), (string)d["fn"]))
            {
                DataType = t, Value = value(d["v"]), SecondValue = value(d["v2"])
            };
        }

        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), SaveSettings());
        }

        protected override void LoadViewState(object savedState)
        {
            var p = (Pair)savedState;
            base.LoadViewState(p.First);
            LoadSettings((string)p.Second);
            _read = false;
            _fromState = true;
        }

        /// <summary>
        /// The rfContextMenu added here gets no items. Telerik's filter offers its fields and
        /// functions through that menu, while this stub makes every choice through the drop-down
        /// lists and link buttons that Build creates.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();
            // The operations menu; pages size it through FindControl("rfContextMenu").
            Controls.Add(new RadContextMenu { ID = "rfContextMenu" });
            var list = new WebControl(HtmlTextWriterTag.Ul);
            Controls.Add(list);
            _rootItem = (RadFilterGroupExpressionItem)Build(_root, null, list);
            if (ShowApplyButton)
                Controls.Add(new Button { ID = "apply", Text = "Apply", CommandName = ApplyCommandName, CausesValidation = false });
        }

        RadFilterExpressionItem Build(RadFilterExpression e, RadFilterGroupExpressionItem owner, Control container)
        {
            RadFilterExpressionItem item;
            var g = e as RadFilterGroupExpression;
            if (g != null)
            {
                var gi = new RadFilterGroupExpressionItem { Expression = g };
                item = gi;
                container.Controls.Add(gi);
                gi.Operation = new DropDownList { ID = "op" };
                foreach (RadFilterGroupOperation op in Enum.GetValues(typeof(RadFilterGroupOperation))) gi.Operation.Items.Add(op.ToString());
                gi.Operation.SelectedValue = g.GroupOperation.ToString();
                gi.Controls.Add(gi.Operation);
                AddButton(gi, "+ condition", AddExpressionCommandName);
                AddButton(gi, "+ group", AddGroupCommandName);
                if (owner != null) AddButton(gi, "remove", RemoveGroupCommandName);
                var list = new WebControl(HtmlTextWriterTag.Ul);
                gi.Controls.Add(list);
                foreach (var child in g.Expressions) gi.ChildItems.Add(Build(child, gi, list));
            }
            else
            {
                var s = (RadFilterNonGroupExpression)e;
                var si = new RadFilterSingleExpressionItem { Expression = s };
                item = si;
                container.Controls.Add(si);
                si.Field = new DropDownList { ID = "field", AutoPostBack = true };
                foreach (var fe in FieldEditors) si.Field.Items.Add(new ListItem(fe.DisplayName ?? fe.FieldName, fe.FieldName));
                if (si.Field.Items.FindByValue(s.FieldName ?? "") == null) si.Field.Items.Add(s.FieldName ?? "");
                si.Field.SelectedValue = s.FieldName ?? "";
                si.Controls.Add(si.Field);
                si.Function = new DropDownList { ID = "fn", AutoPostBack = true };
                foreach (RadFilterFunction fn in Enum.GetValues(typeof(RadFilterFunction))) si.Function.Items.Add(fn.ToString());
                si.Function.SelectedValue = s.FilterFunction.ToString();
                si.Controls.Add(si.Function);
                var editorPanel = new WebControl(HtmlTextWriterTag.Span) { ID = "ed" };
                si.Controls.Add(editorPanel);
                var template = FieldEditors.FirstOrDefault(f => f.FieldName == s.FieldName);
                bool noValue = s.FilterFunction == RadFilterFunction.IsNull || s.FilterFunction == RadFilterFunction.NotIsNull ||
                    s.FilterFunction == RadFilterFunction.IsEmpty || s.FilterFunction == RadFilterFunction.NotIsEmpty;
                if (template != null && !noValue)
                {
                    si.Editor = template.Copy(s.FilterFunction != RadFilterFunction.Between && s.FilterFunction != RadFilterFunction.NotBetween);
                    si.Editor.InitializeEditor(editorPanel);
                    var values = new ArrayList { s.Value };
                    if (!si.Editor.IsSingleValue) values.Add(s.SecondValue);
                    si.Editor.SetEditorValues(values);
                }
                AddButton(si, "remove", RemoveExpressionCommandName);
            }
            item.OwnerGroup = owner;
            item.OwnerFilter = this;
            if (ExpressionItemCreated != null) ExpressionItemCreated(this, new RadFilterExpressionItemCreatedEventArgs(item));
            return item;
        }

        static void AddButton(Control item, string text, string command)
        {
            item.Controls.Add(new LinkButton { Text = text, CommandName = command, CausesValidation = false, ID = command });
        }

        RadFilterNonGroupExpression NewCondition()
        {
            var fe = FieldEditors.FirstOrDefault();
            RadFilterFunction fn;
            if (fe == null || !Enum.TryParse(fe.DefaultFilterFunction ?? "", out fn)) fn = fe != null && fe.DataType != typeof(string) ? RadFilterFunction.EqualTo : RadFilterFunction.Contains;
            return new RadFilterNonGroupExpression(fe == null ? "" : fe.FieldName, fn) { DataType = fe == null ? typeof(string) : fe.DataType };
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            var ce = args as CommandEventArgs;
            if (ce == null) return false;
            Read();
            Control c = source as Control;
            while (c != null && !(c is RadFilterExpressionItem) && c != this) c = c.Parent;
            var item = c as RadFilterExpressionItem;
            var e = new RadFilterCommandEventArgs(ce.CommandName, ce.CommandArgument, item);
            if (ItemCommand != null) ItemCommand(this, e);
            if (e.Canceled) return true;
            var group = item as RadFilterGroupExpressionItem;
            switch (ce.CommandName)
            {
                case AddExpressionCommandName: if (group != null) group.Expression.AddExpression(NewCondition()); break;
                case AddGroupCommandName:
                    if (group == null) break;
                    var g = new RadFilterGroupExpression();
                    g.AddExpression(NewCondition());
                    group.Expression.AddExpression(g);
                    break;
                case RemoveExpressionCommandName:
                    var s = item as RadFilterSingleExpressionItem;
                    if (s != null && s.Expression.OwnerGroup != null) s.Expression.OwnerGroup.Expressions.Remove(s.Expression);
                    break;
                case RemoveGroupCommandName:
                    if (group != null && group.Expression.OwnerGroup != null) group.Expression.OwnerGroup.Expressions.Remove(group.Expression);
                    break;
                case ApplyCommandName: FireApplyCommand(); return true;
            }
            RecreateControl();
            return true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // A changed field or function needs a new editor.
            if (_fromState && _rootItem != null && Page.IsPostBack)
            {
                Read();
                RecreateControl();
            }
            base.OnPreRender(e);
        }
    }

    /// <summary>Base of the query providers: walks a group and joins its conditions.</summary>
    public abstract class RadFilterQueryProvider
    {
        public string Result { get; protected set; } = string.Empty;

        public void ProcessGroup(RadFilterGroupExpression group) { Result = Group(group) ?? string.Empty; }

        string Group(RadFilterGroupExpression group)
        {
            bool or = group.GroupOperation == RadFilterGroupOperation.Or || group.GroupOperation == RadFilterGroupOperation.NotOr;
            var parts = group.Expressions.Select(e => e is RadFilterGroupExpression ? Group((RadFilterGroupExpression)e) : Single((RadFilterNonGroupExpression)e))
                .Where(p => !string.IsNullOrEmpty(p)).ToList();
            if (parts.Count == 0) return null;
            string joined = "(" + string.Join(or ? " OR " : " AND ", parts) + ")";
            return group.GroupOperation == RadFilterGroupOperation.NotAnd || group.GroupOperation == RadFilterGroupOperation.NotOr ? "(NOT " + joined + ")" : joined;
        }

        protected abstract string Single(RadFilterNonGroupExpression e);

        internal static GridKnownFunction ToGrid(RadFilterFunction f) { return (GridKnownFunction)Enum.Parse(typeof(GridKnownFunction), f.ToString()); }
    }

    /// <summary>Builds a WHERE text in DataView/SQL syntax, e.g. ([Name] LIKE '%pc%') AND ([Number] = 5).</summary>
    public class RadFilterSqlQueryProvider : RadFilterQueryProvider
    {
        protected override string Single(RadFilterNonGroupExpression e)
        {
            Type t = e.DataType ?? (e.Value == null ? typeof(string) : e.Value.GetType());
            Func<object, string> text = v => v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
            string value = e.FilterFunction == RadFilterFunction.Between || e.FilterFunction == RadFilterFunction.NotBetween
                ? text(e.Value) + " " + text(e.SecondValue) : text(e.Value);
            string part = GridTableView.FilterText(e.FieldName, t == typeof(bool) ? typeof(string) : t, ToGrid(e.FilterFunction), value);
            return part == null ? null : "(" + part + ")";
        }
    }

    /// <summary>Builds a Dynamic LINQ predicate, e.g. (Name != null AND Name.Contains("pc")) AND Number = 5.</summary>
    public class RadFilterDynamicLinqQueryProvider : RadFilterQueryProvider
    {
        protected override string Single(RadFilterNonGroupExpression e)
        {
            string f = e.FieldName;
            string v = Literal(e.Value), v2 = Literal(e.SecondValue);
            bool text = e.Value is string || e.Value == null && (e.DataType == null || e.DataType == typeof(string));
            string notNull = text ? f + " != null AND " : "";
            switch (e.FilterFunction)
            {
                case RadFilterFunction.Contains: return "(" + notNull + f + ".Contains(" + v + "))";
                case RadFilterFunction.DoesNotContain: return "(NOT (" + notNull + f + ".Contains(" + v + ")))";
                case RadFilterFunction.StartsWith: return "(" + notNull + f + ".StartsWith(" + v + "))";
                case RadFilterFunction.EndsWith: return "(" + notNull + f + ".EndsWith(" + v + "))";
                case RadFilterFunction.EqualTo: return "(" + f + " = " + v + ")";
                case RadFilterFunction.NotEqualTo: return "(" + f + " <> " + v + ")";
                case RadFilterFunction.GreaterThan: return "(" + f + " > " + v + ")";
                case RadFilterFunction.LessThan: return "(" + f + " < " + v + ")";
                case RadFilterFunction.GreaterThanOrEqualTo: return "(" + f + " >= " + v + ")";
                case RadFilterFunction.LessThanOrEqualTo: return "(" + f + " <= " + v + ")";
                case RadFilterFunction.Between: return "((" + f + " >= " + v + ") AND (" + f + " <= " + v2 + "))";
                case RadFilterFunction.NotBetween: return "(NOT ((" + f + " >= " + v + ") AND (" + f + " <= " + v2 + ")))";
                case RadFilterFunction.IsEmpty: return "(" + f + " = \"\")";
                case RadFilterFunction.NotIsEmpty: return "(" + f + " <> \"\")";
                case RadFilterFunction.IsNull: return "(" + f + " = null)";
                case RadFilterFunction.NotIsNull: return "(" + f + " != null)";
                default: return null;
            }
        }

        static string Literal(object v)
        {
            if (v == null) return "null";
            if (v is bool) return (bool)v ? "true" : "false";
            if (v is DateTime) return "DateTime.Parse(\"" + ((DateTime)v).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "\")";
            if (v is string || v is char || v is Guid) return "\"" + Convert.ToString(v).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }
}
