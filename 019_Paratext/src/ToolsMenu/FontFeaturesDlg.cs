/*
 * Provides a dialog for editing a comma-separated font feature string of "id=value" entries, plus
 * the data classes that describe features and their values. The constructor builds one checkbox
 * and one dropdown row per feature. Three parallel arrays are indexed by feature position, and
 * each control's Tag holds that index. A shared handler stores the row's "id=value" entry, or null
 * when unchecked, in _featureList and then rebuilds the read-only text box. ConfigString's setter
 * loads an existing string into the rows, and its getter returns the text box contents. The static
 * ExpandFontFeatures separately turns such a string into display labels.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Paratext.ToolsMenu
{
    public class ConfigFontFeaturesForm : Form
    {
        private TextBox _fontfeature;
        private string[] _featureList;
        private ComboBox[] _comboBoxes;
        private CheckBox[] _checkBoxes;
        private List<FontFeature> _fontFeatures;

        /// <summary>
        /// Each valid entry becomes "Label=ValueLabel;". For example, "a=1" with a feature whose Id
        /// is "a" and Label is "Ligatures", and a value 1 labelled "On", yields "Ligatures=On;". An
        /// empty string, or entries that are malformed, unknown or hold unknown values, are traced
        /// and skipped, so the result can be empty.
        /// </summary>
        public static string ExpandFontFeatures(IEnumerable<FontFeature> fontFeatures, string fontfeaturesString)
        {
            StringBuilder sb = new StringBuilder();
            string[] featureConfigs = fontfeaturesString.Split(',');
            foreach (string config in featureConfigs)
            {
                if (String.IsNullOrEmpty(config))
                    continue;
                // Entries with no '=' or with more than one both fail this check.
                string[] fields = config.Split('=');
                if (fields.Length != 2)
                {
                    Trace.TraceError("fontfeaturestring: " + config + " missing equals");
                    continue;
                }

                string id = fields[0];
                int value;
                if (!int.TryParse(fields[1], out value))
                {
                    Trace.TraceError("fontfeaturestring: " + config + " missing equals");
                    continue;

                }

                FontFeature fontFeature = fontFeatures.FirstOrDefault(x => x.Id == id);
                if (fontFeature == null)
                {
                    Trace.TraceError("fontfeaturestring: " + config + " contains items not in supplied fontFeatures");
                    continue;
                }

                // The value's ToString returns its label; if several values share the number, the
                // first one wins.
                string featureLabel = fontFeature.Values.Where(x => x.Value == value).Select(x => x.ToString()).FirstOrDefault();

                if (featureLabel == null)
                {
                    Trace.TraceError("fontfeaturestring: " + config + " contains values not in supplied fontFeatures");
                    continue;
                }
                
                sb.Append(fontFeature.Label + "=" + featureLabel + ";");
            }

            return sb.ToString();
        }

        public ConfigFontFeaturesForm(string fontName, IEnumerable<FontFeature> features)
        {
            // The features are copied once, so list positions stay fixed and can serve as the
            // index shared by all three arrays.
            _fontFeatures = features.ToList();

            _featureList = new string[_fontFeatures.Count];
            _comboBoxes = new ComboBox[_fontFeatures.Count];
            _checkBoxes = new CheckBox[_fontFeatures.Count];

            this.AutoScroll = false;
            Width = 650;
            this.MinimumSize = new Size(650, 50);
            this.AutoSize = true;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Text = string.Format("Configure font features for {0}", fontName);

            _fontfeature = new TextBox();
            _fontfeature.Top = 0;
            _fontfeature.Width = 650;
            _fontfeature.Height = 30;
            _fontfeature.ReadOnly = true;
            _fontfeature.TabStop = false;
            Controls.Add(_fontfeature);

            var panel = new Panel();

            panel.Top = 30;
            panel.AutoScroll = true;
            panel.Width = 650;
            panel.Height = 270;

            int pos = 0;
            int index = 0;

            // Each row sits 30 pixels below the previous one. The panel is 270 pixels high, so
            // rows after the ninth are reached by scrolling.
            foreach (var feature in _fontFeatures)
            {
                CheckBox cb = new CheckBox();

                cb.Text = string.IsNullOrEmpty(feature.Label) ? feature.Id : feature.Label;
                cb.Left = 10;
                cb.Top = pos;
                cb.Width = 250;
                cb.Height = 30;
                cb.Tag = index;

                ComboBox cmbBox = new ComboBox();
                cmbBox.Left = 260;
                cmbBox.Top = pos;
                cmbBox.Width = 350;
                cmbBox.Height = 30;
                cmbBox.Tag = index;
                cmbBox.DropDownStyle = ComboBoxStyle.DropDownList;

                foreach (var i in feature.Values)
                    cmbBox.Items.Add(i);

                // Each feature needs at least one value, because selecting index 0 in an empty
                // list throws. The handler is not attached yet, so this selection does not record
                // anything.
                cmbBox.SelectedIndex = 0;

                // Picking a dropdown value checks the row's box. That check fires this handler
                // again through CheckedChanged, which records the entry before the outer call
                // writes it again. Unchecking stores null, so the feature drops out of the string.
                EventHandler handler = (sender, e) =>
                {
                    var cntrl = (Control)sender;
                    int i = (int)cntrl.Tag;
                    if (cntrl is ComboBox && (!_checkBoxes[i].Checked))
                        _checkBoxes[i].Checked = true;
                    if (!_checkBoxes[i].Checked)
                        _featureList[(int)cntrl.Tag] = null;
                    else
                        _featureList[(int)cntrl.Tag] = string.Format("{0}={1}", _fontFeatures[(int)cntrl.Tag].Id,
                            ((FontFeatureValue)_comboBoxes[i].SelectedItem).Value);
                    UpdateTextBox();
                };

                cb.CheckedChanged += handler;
                cmbBox.SelectedValueChanged += handler;

                _comboBoxes[index] = cmbBox;
                _checkBoxes[index] = cb;
                panel.Controls.Add(cb);
                panel.Controls.Add(cmbBox);

                pos += 30;
                index++;
            }

            Controls.Add(panel);
            AddOkCancelButtons(300);
        }


        /// <summary>
        /// The getter returns the raw "id=value" string, not the label form made by
        /// ExpandFontFeatures.
        /// </summary>
        public string ConfigString
        {
            set
            {
                ParseConfigString(value);
            }
            get
            {
                return _fontfeature.Text;
            }
        }

        /// <summary>
        /// Clearing every box first fires the handler for each row that was checked, which empties
        /// its slot. Entries with an unknown id or an unlisted value are ignored. A non-numeric
        /// value parses as 0 and so matches a value of 0 if one exists. If an id repeats, the later
        /// entry wins. Checking the box records the current selection; setting SelectedIndex then
        /// fires the handler again only if the index changes.
        /// </summary>
        private void ParseConfigString(string configString)
        {
            // deselect any boxes
            foreach (var cb in _checkBoxes)
                cb.Checked = false;

            string[] configs = configString.Split(',');
            foreach (var config in configs)
            {
                string[] vals = config.Split('=');
                int valIndex;
                if (vals.Count() == 2)
                {
                    var f = _fontFeatures.FirstOrDefault(x => x.Id == vals.First());
                    if (f != null)
                    {
                        int pos = _fontFeatures.IndexOf(f);
                        int.TryParse(vals.Last(), out valIndex);
                        var v = _comboBoxes[pos].Items.Cast<FontFeatureValue>().FirstOrDefault(x => x.Value == valIndex);
                        if (v != null)
                        {
                            int i = _comboBoxes[pos].Items.IndexOf(v);
                            if (i == -1)
                                return;
                            _checkBoxes[pos].Checked = true;
                            _comboBoxes[pos].SelectedIndex = i;
                        }
                    }
                }
            }
            // This rebuilds the text even when no control event fired, for example when every
            // entry was ignored.
            UpdateTextBox();
        }

        /// <summary>
        /// The buttons are placed at vertical position pos; 300 puts them just below the panel,
        /// which spans 30 to 300.
        /// </summary>
        private void AddOkCancelButtons(int pos)
        {
            Button cmdCancel = new Button();
            Button cmdOK = new Button();

            cmdCancel.BackColor = SystemColors.Control;
            cmdCancel.Cursor = Cursors.Default;
            cmdCancel.DialogResult = DialogResult.Cancel;
            cmdCancel.Font = new Font("Arial", 8.0f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            cmdCancel.ForeColor = SystemColors.ControlText;
            cmdCancel.Location = new Point(557, pos);
            cmdCancel.Margin = new Padding(2);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.RightToLeft = RightToLeft.No;
            cmdCancel.Size = new Size(91, 23);
            cmdCancel.TabIndex = 28;
            cmdCancel.Text = "&Cancel";
            cmdCancel.UseVisualStyleBackColor = false;
            cmdCancel.Click += (s,e) =>
                {
                    DialogResult = DialogResult.Cancel;
                };

            cmdOK.BackColor = SystemColors.Control;
            cmdOK.Cursor = Cursors.Default;
            cmdOK.Font = new Font("Arial", 8.0f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            cmdOK.ForeColor = SystemColors.ControlText;
            cmdOK.Location = new Point(466, pos);
            cmdOK.Margin = new Padding(2);
            cmdOK.Name = "cmdOK";
            cmdOK.RightToLeft = RightToLeft.No;
            cmdOK.Size = new Size(91, 23);
            cmdOK.TabIndex = 27;
            cmdOK.Text = "&OK";
            cmdOK.UseVisualStyleBackColor = false;
            cmdOK.Click += (s, e) =>
                {
                    DialogResult = DialogResult.OK;
                };

            this.Controls.Add(cmdCancel);
            this.Controls.Add(cmdOK);

        }



        /// <summary>
        /// Non-empty slots are joined with commas in feature order, not in the order the user made
        /// changes. For example, slots [null, "b=1", "a=0"] give "b=1,a=0".
        /// </summary>
        private void UpdateTextBox()
        {
            _fontfeature.Text = string.Empty;
            foreach (var str in _featureList)
            {
                if (!String.IsNullOrEmpty(str))
                {
                    if (!String.IsNullOrEmpty(_fontfeature.Text))
                        _fontfeature.Text += ",";
                    _fontfeature.Text += str;
                }


            }
        }
    }


    /// <summary>
    /// Id is the key used in configuration strings, and Label is the display name. The checkbox
    /// shows Id when Label is empty.
    /// </summary>
    public class FontFeature
    {
        public string Id;
        public string Label;
        public List<FontFeatureValue> Values;

        public override string ToString()
        {
            return this.Id + ": " + this.Label;
        }

    }

    /// <summary>
    /// ToString returns the label, so dropdowns display the label while Value holds the number
    /// written into configuration strings.
    /// </summary>
    public class FontFeatureValue
    {
        private string _label;
        private int _value;

        public FontFeatureValue(string label, int value)
        {
            _label = label;
            _value = value;
        }

        public int Value => _value;


        public override string ToString()
        {
            return _label;
        }
    }

}
