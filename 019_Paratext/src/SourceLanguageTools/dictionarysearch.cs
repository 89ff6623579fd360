/*
 * Collects two domain choices, a language and field choice and a search string for a dictionary
 * search. Each Select button opens a domain form, fills its tree from the dictionary chosen by
 * DictionaryIndex, and copies the chosen text back into its domain box. Choosing a language
 * changes the search box's text source, direction and font. DictionaryIndex should be set before a
 * Select button is clicked, because the tree is read from modSLT.VDictionary at that index.
 */
using Paratext.Data;
using Paratext.Data.Users;
using Paratext.Base;
using Paratext.Base.ProjectFileAccess;

namespace Paratext.SourceLanguageTools;
public partial class dictionarysearch
{

    public dictionarysearch()
    {
        Activated += new System.EventHandler(dictionarysearch_Activated);

        // This call is required by the Windows Form Designer.
        InitializeComponent();

        // Loads the fonts that cmbLanguage_SelectedIndexChanged later assigns to the search box.
        SearchModule.LoadFontSettings();
    }

    /// <summary>
    /// Set only through DictionaryIndex and read by DisplayDomains; it stays 0 if never set.
    /// </summary>
    private int fDictionaryIndex;

    public int DictionaryIndex
    {
        set
        {
            fDictionaryIndex = value;
        }
    }

    private void OK_Button_Click(object sender, System.EventArgs e)
    {
        DialogResult = System.Windows.Forms.DialogResult.OK;
        Close();
    }

    private void Cancel_Button_Click(object sender, System.EventArgs e)
    {
        DialogResult = System.Windows.Forms.DialogResult.Cancel;
        Close();
    }

    private void btnLEX_Click(object sender, System.EventArgs e)
    {
        DisplayDomains(0);
    }

    private void btnCON_Click(object sender, System.EventArgs e)
    {
        DisplayDomains(1);
    }

    /// <summary>
    /// tIndex is 0 for the first domain and 1 for the second, and picks both the row of
    /// DomainCode/DomainLabel and the text box that gets the result.
    /// </summary>
    private void DisplayDomains(short tIndex)
    {
        var frm = new frmDomain(fDictionaryIndex, tIndex);
        frm.RadioButton1.Visible = true;
        frm.RadioButton2.Checked = true;
        DatabaseInfo db = modSLT.VDictionary[fDictionaryIndex];
        var tv = frm.treeview;
        tv.Nodes.Clear();
        tv.Nodes.Add("ROOT", "Domains");
        // Reads at most 501 entries, indices 0 to 500, and stops at the first empty label.
        for (short i= 0; i<= 500; i++)
        {
            string tCode = db.DomainCode[(int)tIndex, (int)i];
            string tLabel = db.DomainLabel[(int)tIndex, (int)i];
            if (string.IsNullOrEmpty(tLabel))
            {
                break;
            }
            // Codes nest in steps of three characters: "001002" hangs under "001", and "001" hangs
            // under ROOT. A parent must already be in the tree before its child, or Find returns
            // an empty array and [0] throws.
            string parentCode = tCode.Length == 3 ? "ROOT" : tCode.Substring(0, tCode.Length - 3);
            tv.Nodes.Find(parentCode, true)[0].Nodes.Add(tCode, tLabel);
        }
        if (tv.Nodes.Count > 0)
        {
            tv.Nodes[0].Expand();
        }
        frm.ShowDialog();
        if (frm.DialogResult == System.Windows.Forms.DialogResult.OK)
        {
            // Text typed into the query box of the domain form takes precedence over the selected
            // tree node.
            var txtDomain = (tIndex == 0 ? txtDomain1 : txtDomain2);
            txtDomain.Text = (string.IsNullOrEmpty(frm.txtQuery.Text) ? frm.treeview.SelectedNode.Text : frm.txtQuery.Text);
        }
        // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
        frm.Dispose();
    }

    private void cmbLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // The search text is cleared on every language change, so text typed for one script never
        // stays under another script's font and direction.
        txtString.Text = "";
        // Index 0, and any index above 3 or -1 with nothing selected, falls to the default case:
        // no text source, left to right, standard font.
        switch (cmbLanguage.SelectedIndex)
        {
            case 1: // Hebrew 
                {
                    txtString.ScrText = new ResourceScrText("HEB", RegistrationInfo.DefaultUser, new ParatextZippedResourcePasswordProvider(), false, false, false);
                    txtString.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                    txtString.Font = SearchModule.gHebrewFont;
                    break;
                }

            case 2: // Greek 
                {
                    txtString.ScrText = new ResourceScrText("GRK", RegistrationInfo.DefaultUser, new ParatextZippedResourcePasswordProvider(), false, false, false);
                    txtString.RightToLeft = System.Windows.Forms.RightToLeft.No;
                    txtString.Font = SearchModule.gGreekFont;
                    break;
                }

            case 3: // Syriac 
                {
                    txtString.ScrText = new ResourceScrText("SYR", RegistrationInfo.DefaultUser, new ParatextZippedResourcePasswordProvider(), false, false, false);
                    txtString.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                    txtString.Font = SearchModule.gSyriacFont;
                    break;
                }
            default:
                {
                    txtString.ScrText = null;
                    txtString.RightToLeft = System.Windows.Forms.RightToLeft.No;
                    txtString.Font = SearchModule.gStandardFont;
                    break;
                }
        }
        txtString.Focus();
    }

    private void dictionarysearch_Activated(object sender, System.EventArgs e)
    {
        // Focus goes to the first visible control among domain 1, domain 2 and the search string,
        // in that order.
        if (txtDomain1.Visible)
        {
            txtDomain1.Focus();
        }
        else if (txtDomain2.Visible)
        {
            txtDomain2.Focus();
        }
        else if (txtString.Visible)
        {
            txtString.Focus();
        }
    }

    private void cmbField_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        txtString.Focus();
    }
}
