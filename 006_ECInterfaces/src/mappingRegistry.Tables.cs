/*
 * Declares the tables of the mapping registry data set and keeps the set's typed fields bound to
 * them. Each table class adds its columns in its constructor through three helpers of
 * registryDataTable: auto-numbered hidden keys, hidden parent-key columns, and unqualified
 * attributes. A plural table such as encodings issues an integer key, and its singular child table
 * (encoding) repeats it in a hidden column of the same name. Tables nested under an element that
 * has a name attribute (encoding, mapping, font, platform) carry a hidden string column, name or
 * name_0, in its place. InitVars reads the tables and relations back by name into the set's
 * fields, and SchemaChanged reruns it after a removal so that fields do not keep pointing at an
 * object that has left the set.
 */
namespace ECInterfaces {
    
    public partial class mappingRegistry : global::System.Data.DataSet {
        
        /// <summary>
        /// Looks every table up by name and casts it to its typed class. A name that is absent
        /// gives null for that field, while a table under the right name that is not of the
        /// expected typed class makes the cast throw InvalidCastException. Because everything is
        /// found by name, the method can be rerun at any time and binds whatever objects the
        /// collections hold at that moment.
        /// </summary>
        internal void InitVars() {
            this.tableencodings = ((encodingsDataTable)(base.Tables["encodings"]));
            this.tableencoding = ((encodingDataTable)(base.Tables["encoding"]));
            this.tabledefineMapping = ((defineMappingDataTable)(base.Tables["defineMapping"]));
            this.tableencodingMappings = ((encodingMappingsDataTable)(base.Tables["encodingMappings"]));
            this.tableencodingMapping = ((encodingMappingDataTable)(base.Tables["encodingMapping"]));
            this.tablealiases = ((aliasesDataTable)(base.Tables["aliases"]));
            this.tablealias = ((aliasDataTable)(base.Tables["alias"]));
            this.tableencodingProperties = ((encodingPropertiesDataTable)(base.Tables["encodingProperties"]));
            this.tableencodingProperty = ((encodingPropertyDataTable)(base.Tables["encodingProperty"]));
            this.tablerangeCoverage = ((rangeCoverageDataTable)(base.Tables["rangeCoverage"]));
            this.tablemappings = ((mappingsDataTable)(base.Tables["mappings"]));
            this.tablemapping = ((mappingDataTable)(base.Tables["mapping"]));
            this.tableuiNames = ((uiNamesDataTable)(base.Tables["uiNames"]));
            this.tableuiName = ((uiNameDataTable)(base.Tables["uiName"]));
            this.tablespecs = ((specsDataTable)(base.Tables["specs"]));
            this.tablespec = ((specDataTable)(base.Tables["spec"]));
            this.tablesteps = ((stepsDataTable)(base.Tables["steps"]));
            this.tablestep = ((stepDataTable)(base.Tables["step"]));
            this.tablespecProperties = ((specPropertiesDataTable)(base.Tables["specProperties"]));
            this.tablespecProperty = ((specPropertyDataTable)(base.Tables["specProperty"]));
            this.tablemappingProperties = ((mappingPropertiesDataTable)(base.Tables["mappingProperties"]));
            this.tablemappingProperty = ((mappingPropertyDataTable)(base.Tables["mappingProperty"]));
            this.tablefontMappings = ((fontMappingsDataTable)(base.Tables["fontMappings"]));
            this.tablefontMapping = ((fontMappingDataTable)(base.Tables["fontMapping"]));
            this.tablefonts = ((fontsDataTable)(base.Tables["fonts"]));
            this.tablefont = ((fontDataTable)(base.Tables["font"]));
            this.tablefontProperties = ((fontPropertiesDataTable)(base.Tables["fontProperties"]));
            this.tablefontProperty = ((fontPropertyDataTable)(base.Tables["fontProperty"]));
            this.tablefontEncodings = ((fontEncodingsDataTable)(base.Tables["fontEncodings"]));
            this.tablefontEncoding = ((fontEncodingDataTable)(base.Tables["fontEncoding"]));
            this.tableimplementations = ((implementationsDataTable)(base.Tables["implementations"]));
            this.tableplatform = ((platformDataTable)(base.Tables["platform"]));
            this.tableimplement = ((implementDataTable)(base.Tables["implement"]));
            // Relations are read the same way; the relation collection returns null for an unknown
            // name, so a missing relation leaves its field null rather than failing here. The
            // order against the table lookups above does not matter, since no lookup depends on
            // another.
            this.relationencodingMappings_encodingMapping = this.Relations["encodingMappings_encodingMapping"];
            this.relationaliases_alias = this.Relations["aliases_alias"];
            this.relationencodingProperties_encodingProperty = this.Relations["encodingProperties_encodingProperty"];
            this.relationencoding_defineMapping = this.Relations["encoding_defineMapping"];
            this.relationencoding_encodingMappings = this.Relations["encoding_encodingMappings"];
            this.relationencoding_aliases = this.Relations["encoding_aliases"];
            this.relationencoding_encodingProperties = this.Relations["encoding_encodingProperties"];
            this.relationencoding_rangeCoverage = this.Relations["encoding_rangeCoverage"];
            this.relationencodings_encoding = this.Relations["encodings_encoding"];
            this.relationuiNames_uiName = this.Relations["uiNames_uiName"];
            this.relationsteps_step = this.Relations["steps_step"];
            this.relationspecProperties_specProperty = this.Relations["specProperties_specProperty"];
            this.relationspec_steps = this.Relations["spec_steps"];
            this.relationspec_specProperties = this.Relations["spec_specProperties"];
            this.relationspecs_spec = this.Relations["specs_spec"];
            this.relationmappingProperties_mappingProperty = this.Relations["mappingProperties_mappingProperty"];
            this.relationfontMappings_fontMapping = this.Relations["fontMappings_fontMapping"];
            this.relationmapping_uiNames = this.Relations["mapping_uiNames"];
            this.relationmapping_specs = this.Relations["mapping_specs"];
            this.relationmapping_mappingProperties = this.Relations["mapping_mappingProperties"];
            this.relationmapping_fontMappings = this.Relations["mapping_fontMappings"];
            this.relationmappings_mapping = this.Relations["mappings_mapping"];
            this.relationfontProperties_fontProperty = this.Relations["fontProperties_fontProperty"];
            this.relationfontEncodings_fontEncoding = this.Relations["fontEncodings_fontEncoding"];
            this.relationfont_fontProperties = this.Relations["font_fontProperties"];
            this.relationfont_fontEncodings = this.Relations["font_fontEncodings"];
            this.relationfonts_font = this.Relations["fonts_font"];
            this.relationplatform_implement = this.Relations["platform_implement"];
            this.relationimplementations_platform = this.Relations["implementations_platform"];
            this.relationdefineMappingRef = this.Relations["defineMappingRef"];
            this.relationencodingMappingRef = this.Relations["encodingMappingRef"];
            this.relationmappingStep = this.Relations["mappingStep"];
            this.relationfontEncodingRef = this.Relations["fontEncodingRef"];
        }
        
        /// <summary>
        /// Only removals trigger a rebind: after a table or relation is taken out, InitVars
        /// reassigns every field, and the field of the removed object becomes null. Additions are
        /// ignored, so a table or relation added after InitVars last ran is not bound to its field
        /// until InitVars runs again.
        /// </summary>
        private void SchemaChanged(object sender, global::System.ComponentModel.CollectionChangeEventArgs e) {
            if ((e.Action == global::System.ComponentModel.CollectionChangeAction.Remove)) {
                this.InitVars();
            }
        }
        
        /// <summary>
        /// Top-level table whose only column is the auto-numbered encodings_Id; with the default
        /// seed and step the rows get 0, 1, 2 and so on, and the encoding table repeats that value
        /// in its own hidden encodings_Id column.
        /// </summary>
        public class encodingsDataTable : registryDataTable {
            public encodingsDataTable() : base("encodings") {
                this.AddKey("encodings_Id");
            }
            /// <summary>
            /// Takes over only the table-level settings of an existing table (see
            /// registryDataTable); it starts with no columns, and the accessor below returns null
            /// until a column named encodings_Id exists.
            /// </summary>
            internal encodingsDataTable(global::System.Data.DataTable table) : base(table) {
            }
            /// <summary>
            /// Looked up by name on every get, so it keeps working after the columns are replaced,
            /// and returns null when the table holds no column of that name.
            /// </summary>
            public global::System.Data.DataColumn encodings_IdColumn {
                get { return this.Columns["encodings_Id"]; }
            }
        }
        
        /// <summary>
        /// One row per encoding element: encodings_Id holds the key of the enclosing encodings row
        /// and name is the element's own attribute. Encoding gets no key column, so the tables
        /// related to it (defineMapping, encodingMappings, aliases, encodingProperties,
        /// rangeCoverage) keep a hidden string column for their parent instead of an integer _Id.
        /// </summary>
        public class encodingDataTable : registryDataTable {
            public encodingDataTable() : base("encoding") {
                this.AddHidden("encodings_Id");
                this.AddAttribute("name");
            }
            internal encodingDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn encodings_IdColumn {
                get { return this.Columns["encodings_Id"]; }
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
        }
        
        /// <summary>
        /// The parent column is called name_0 because the table's own name attribute already takes
        /// name, and a data table's column collection refuses two columns with the same name.
        /// AddHidden still types name_0 as string, since it does not end in _Id.
        /// </summary>
        public class defineMappingDataTable : registryDataTable {
            public defineMappingDataTable() : base("defineMapping") {
                this.AddHidden("name_0");
                this.AddAttribute("name");
            }
            internal defineMappingDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn name_0Column {
                get { return this.Columns["name_0"]; }
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
        }
        
        /// <summary>
        /// Sits between an encoding and its encodingMapping rows: the hidden name column holds the
        /// parent encoding's key as a string, while encodingMappings_Id is a fresh auto-number that
        /// the child rows repeat.
        /// </summary>
        public class encodingMappingsDataTable : registryDataTable {
            public encodingMappingsDataTable() : base("encodingMappings") {
                this.AddHidden("name");
                this.AddKey("encodingMappings_Id");
            }
            internal encodingMappingsDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
            public global::System.Data.DataColumn encodingMappings_IdColumn {
                get { return this.Columns["encodingMappings_Id"]; }
            }
        }
        
        /// <summary>
        /// Leaf rows under encodingMappings, tied to their group by the integer encodingMappings_Id
        /// and carrying their own name attribute.
        /// </summary>
        public class encodingMappingDataTable : registryDataTable {
            public encodingMappingDataTable() : base("encodingMapping") {
                this.AddHidden("encodingMappings_Id");
                this.AddAttribute("name");
            }
            internal encodingMappingDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn encodingMappings_IdColumn {
                get { return this.Columns["encodingMappings_Id"]; }
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
        }
        
        /// <summary>
        /// Same two-column shape as encodingMappings: a string parent column and an auto-numbered
        /// aliases_Id that the alias rows repeat.
        /// </summary>
        public class aliasesDataTable : registryDataTable {
            public aliasesDataTable() : base("aliases") {
                this.AddHidden("name");
                this.AddKey("aliases_Id");
            }
            internal aliasesDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
            public global::System.Data.DataColumn aliases_IdColumn {
                get { return this.Columns["aliases_Id"]; }
            }
        }
        
        /// <summary>
        /// The constructor adds only the parent key aliases_Id, so this accessor is the only column
        /// the class names itself.
        /// </summary>
        public class aliasDataTable : registryDataTable {
            public aliasDataTable() : base("alias") {
                this.AddHidden("aliases_Id");
            }
            internal aliasDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn aliases_IdColumn {
                get { return this.Columns["aliases_Id"]; }
            }
        }
        
        /// <summary>
        /// Groups the property rows of one encoding: the hidden string name points at the encoding,
        /// and encodingProperties_Id is the integer that the encodingProperty rows carry.
        /// </summary>
        public class encodingPropertiesDataTable : registryDataTable {
            public encodingPropertiesDataTable() : base("encodingProperties") {
                this.AddHidden("name");
                this.AddKey("encodingProperties_Id");
            }
            internal encodingPropertiesDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
            public global::System.Data.DataColumn encodingProperties_IdColumn {
                get { return this.Columns["encodingProperties_Id"]; }
            }
        }
        
        /// <summary>
        /// Like alias, the constructor adds only the integer parent key encodingProperties_Id.
        /// </summary>
        public class encodingPropertyDataTable : registryDataTable {
            public encodingPropertyDataTable() : base("encodingProperty") {
                this.AddHidden("encodingProperties_Id");
            }
            internal encodingPropertyDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn encodingProperties_IdColumn {
                get { return this.Columns["encodingProperties_Id"]; }
            }
        }
        
        /// <summary>
        /// Gets only the hidden string parent column and no key of its own, so unlike aliases or
        /// encodingProperties no table in this file repeats a value from its rows.
        /// </summary>
        public class rangeCoverageDataTable : registryDataTable {
            public rangeCoverageDataTable() : base("rangeCoverage") {
                this.AddHidden("name");
            }
            internal rangeCoverageDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
        }
        
        /// <summary>
        /// Second top-level table, built like encodings: its only column is the auto-numbered
        /// mappings_Id that the mapping rows repeat.
        /// </summary>
        public class mappingsDataTable : registryDataTable {
            public mappingsDataTable() : base("mappings") {
                this.AddKey("mappings_Id");
            }
            internal mappingsDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn mappings_IdColumn {
                get { return this.Columns["mappings_Id"]; }
            }
        }
        
        /// <summary>
        /// Adds the attribute before the hidden parent column, so name is ordinal 0 here while the
        /// other tables that have both put the hidden column first. The accessors look columns up
        /// by name, so the order matters only to code that reads columns by position.
        /// </summary>
        public class mappingDataTable : registryDataTable {
            public mappingDataTable() : base("mapping") {
                this.AddAttribute("name");
                this.AddHidden("mappings_Id");
            }
            internal mappingDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
            public global::System.Data.DataColumn mappings_IdColumn {
                get { return this.Columns["mappings_Id"]; }
            }
        }
        
        /// <summary>
        /// Display-name group of one mapping: the hidden string name points at the mapping, and
        /// uiNames_Id is the integer the uiName rows repeat.
        /// </summary>
        public class uiNamesDataTable : registryDataTable {
            public uiNamesDataTable() : base("uiNames") {
                this.AddHidden("name");
                this.AddKey("uiNames_Id");
            }
            internal uiNamesDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
            public global::System.Data.DataColumn uiNames_IdColumn {
                get { return this.Columns["uiNames_Id"]; }
            }
        }
        
        /// <summary>
        /// The constructor adds only the integer parent key uiNames_Id.
        /// </summary>
        public class uiNameDataTable : registryDataTable {
            public uiNameDataTable() : base("uiName") {
                this.AddHidden("uiNames_Id");
            }
            internal uiNameDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn uiNames_IdColumn {
                get { return this.Columns["uiNames_Id"]; }
            }
        }
        
        /// <summary>
        /// Groups the spec rows of one mapping by its name; specs_Id is the auto-number that each
        /// spec row repeats.
        /// </summary>
        public class specsDataTable : registryDataTable {
            public specsDataTable() : base("specs") {
                this.AddHidden("name");
                this.AddKey("specs_Id");
            }
            internal specsDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
            public global::System.Data.DataColumn specs_IdColumn {
                get { return this.Columns["specs_Id"]; }
            }
        }
        
        /// <summary>
        /// Receives an integer parent key (specs_Id) and issues its own (spec_Id), which both steps
        /// and specProperties repeat; this gives the chain specs, spec, steps, step, the longest
        /// run of integer keys in this file.
        /// </summary>
        public class specDataTable : registryDataTable {
            public specDataTable() : base("spec") {
                this.AddHidden("specs_Id");
                this.AddKey("spec_Id");
            }
            internal specDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn specs_IdColumn {
                get { return this.Columns["specs_Id"]; }
            }
            public global::System.Data.DataColumn spec_IdColumn {
                get { return this.Columns["spec_Id"]; }
            }
        }
        
        /// <summary>
        /// Unlike the other plural tables nested under a named element, its parent column is the
        /// integer spec_Id, matching spec's auto-numbered key; steps_Id is in turn repeated by the
        /// step rows.
        /// </summary>
        public class stepsDataTable : registryDataTable {
            public stepsDataTable() : base("steps") {
                this.AddHidden("spec_Id");
                this.AddKey("steps_Id");
            }
            internal stepsDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn spec_IdColumn {
                get { return this.Columns["spec_Id"]; }
            }
            public global::System.Data.DataColumn steps_IdColumn {
                get { return this.Columns["steps_Id"]; }
            }
        }
        
        /// <summary>
        /// Each step row carries the steps_Id of its group and a name attribute of its own.
        /// </summary>
        public class stepDataTable : registryDataTable {
            public stepDataTable() : base("step") {
                this.AddHidden("steps_Id");
                this.AddAttribute("name");
            }
            internal stepDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn steps_IdColumn {
                get { return this.Columns["steps_Id"]; }
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
        }
        
        /// <summary>
        /// Built like steps: the integer spec_Id links it to a spec row, and specProperties_Id is
        /// the auto-number repeated by specProperty rows.
        /// </summary>
        public class specPropertiesDataTable : registryDataTable {
            public specPropertiesDataTable() : base("specProperties") {
                this.AddHidden("spec_Id");
                this.AddKey("specProperties_Id");
            }
            internal specPropertiesDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn spec_IdColumn {
                get { return this.Columns["spec_Id"]; }
            }
            public global::System.Data.DataColumn specProperties_IdColumn {
                get { return this.Columns["specProperties_Id"]; }
            }
        }
        
        /// <summary>
        /// The constructor adds only the integer parent key specProperties_Id.
        /// </summary>
        public class specPropertyDataTable : registryDataTable {
            public specPropertyDataTable() : base("specProperty") {
                this.AddHidden("specProperties_Id");
            }
            internal specPropertyDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn specProperties_IdColumn {
                get { return this.Columns["specProperties_Id"]; }
            }
        }
        
        /// <summary>
        /// Groups the property rows of one mapping: the hidden string name points at the mapping,
        /// and mappingProperties_Id is the integer the mappingProperty rows carry.
        /// </summary>
        public class mappingPropertiesDataTable : registryDataTable {
            public mappingPropertiesDataTable() : base("mappingProperties") {
                this.AddHidden("name");
                this.AddKey("mappingProperties_Id");
            }
            internal mappingPropertiesDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
            public global::System.Data.DataColumn mappingProperties_IdColumn {
                get { return this.Columns["mappingProperties_Id"]; }
            }
        }
        
        /// <summary>
        /// The constructor adds only the integer parent key mappingProperties_Id.
        /// </summary>
        public class mappingPropertyDataTable : registryDataTable {
            public mappingPropertyDataTable() : base("mappingProperty") {
                this.AddHidden("mappingProperties_Id");
            }
            internal mappingPropertyDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn mappingProperties_IdColumn {
                get { return this.Columns["mappingProperties_Id"]; }
            }
        }
        
        /// <summary>
        /// Groups the font rows tied to one mapping by its name; fontMappings_Id is the auto-number
        /// the fontMapping rows repeat.
        /// </summary>
        public class fontMappingsDataTable : registryDataTable {
            public fontMappingsDataTable() : base("fontMappings") {
                this.AddHidden("name");
                this.AddKey("fontMappings_Id");
            }
            internal fontMappingsDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
            public global::System.Data.DataColumn fontMappings_IdColumn {
                get { return this.Columns["fontMappings_Id"]; }
            }
        }
        
        /// <summary>
        /// The constructor adds only the integer parent key fontMappings_Id.
        /// </summary>
        public class fontMappingDataTable : registryDataTable {
            public fontMappingDataTable() : base("fontMapping") {
                this.AddHidden("fontMappings_Id");
            }
            internal fontMappingDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn fontMappings_IdColumn {
                get { return this.Columns["fontMappings_Id"]; }
            }
        }
        
        /// <summary>
        /// Third top-level table, built like encodings and mappings: its only column is the
        /// auto-numbered fonts_Id that the font rows repeat.
        /// </summary>
        public class fontsDataTable : registryDataTable {
            public fontsDataTable() : base("fonts") {
                this.AddKey("fonts_Id");
            }
            internal fontsDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn fonts_IdColumn {
                get { return this.Columns["fonts_Id"]; }
            }
        }
        
        /// <summary>
        /// One row per font element: fonts_Id holds the enclosing fonts row's key and name is the
        /// font's own attribute, which its fontProperties and fontEncodings rows point at through
        /// their hidden string name column.
        /// </summary>
        public class fontDataTable : registryDataTable {
            public fontDataTable() : base("font") {
                this.AddHidden("fonts_Id");
                this.AddAttribute("name");
            }
            internal fontDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn fonts_IdColumn {
                get { return this.Columns["fonts_Id"]; }
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
        }
        
        /// <summary>
        /// Groups the property rows of one font: the hidden string name points at the font, and
        /// fontProperties_Id is the integer the fontProperty rows carry.
        /// </summary>
        public class fontPropertiesDataTable : registryDataTable {
            public fontPropertiesDataTable() : base("fontProperties") {
                this.AddHidden("name");
                this.AddKey("fontProperties_Id");
            }
            internal fontPropertiesDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
            public global::System.Data.DataColumn fontProperties_IdColumn {
                get { return this.Columns["fontProperties_Id"]; }
            }
        }
        
        /// <summary>
        /// The constructor adds only the integer parent key fontProperties_Id.
        /// </summary>
        public class fontPropertyDataTable : registryDataTable {
            public fontPropertyDataTable() : base("fontProperty") {
                this.AddHidden("fontProperties_Id");
            }
            internal fontPropertyDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn fontProperties_IdColumn {
                get { return this.Columns["fontProperties_Id"]; }
            }
        }
        
        /// <summary>
        /// Groups the encoding rows of one font by the font's name; fontEncodings_Id is the
        /// auto-number the fontEncoding rows repeat.
        /// </summary>
        public class fontEncodingsDataTable : registryDataTable {
            public fontEncodingsDataTable() : base("fontEncodings") {
                this.AddHidden("name");
                this.AddKey("fontEncodings_Id");
            }
            internal fontEncodingsDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
            public global::System.Data.DataColumn fontEncodings_IdColumn {
                get { return this.Columns["fontEncodings_Id"]; }
            }
        }
        
        /// <summary>
        /// Leaf rows under fontEncodings, tied to their group by the integer fontEncodings_Id and
        /// carrying a name attribute of their own.
        /// </summary>
        public class fontEncodingDataTable : registryDataTable {
            public fontEncodingDataTable() : base("fontEncoding") {
                this.AddHidden("fontEncodings_Id");
                this.AddAttribute("name");
            }
            internal fontEncodingDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn fontEncodings_IdColumn {
                get { return this.Columns["fontEncodings_Id"]; }
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
        }
        
        /// <summary>
        /// Fourth top-level table: its only column is the auto-numbered implementations_Id that the
        /// platform rows repeat.
        /// </summary>
        public class implementationsDataTable : registryDataTable {
            public implementationsDataTable() : base("implementations") {
                this.AddKey("implementations_Id");
            }
            internal implementationsDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn implementations_IdColumn {
                get { return this.Columns["implementations_Id"]; }
            }
        }
        
        /// <summary>
        /// One row per platform element under implementations, with the group's integer key and the
        /// platform's own name attribute.
        /// </summary>
        public class platformDataTable : registryDataTable {
            public platformDataTable() : base("platform") {
                this.AddHidden("implementations_Id");
                this.AddAttribute("name");
            }
            internal platformDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn implementations_IdColumn {
                get { return this.Columns["implementations_Id"]; }
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
        }
        
        /// <summary>
        /// Holds only the hidden string parent column pointing at a platform by name, and no key of
        /// its own.
        /// </summary>
        public class implementDataTable : registryDataTable {
            public implementDataTable() : base("implement") {
                this.AddHidden("name");
            }
            internal implementDataTable(global::System.Data.DataTable table) : base(table) {
            }
            public global::System.Data.DataColumn nameColumn {
                get { return this.Columns["name"]; }
            }
        }
        
        /// <summary>
        ///Table of the mapping registry. Its columns are found by name, so they stay bound after Clone,
        ///deserialization or a schema read into the tables.
        ///</summary>
        public abstract class registryDataTable : global::System.Data.DataTable {
            
            /// <summary>
            /// Used by the parameterless constructors of the table classes, which then add their
            /// columns; the name passed here must match the one InitVars looks up, e.g.
            /// "encodings".
            /// </summary>
            protected registryDataTable(string tableName) : base(tableName) {
            }
            
            /// <summary>
            /// Takes over an existing table's settings without its columns or rows. CaseSensitive,
            /// Locale and Namespace are set only where the source differs from its data set, so a
            /// table that matches keeps following the data set's values once added to it instead of
            /// being pinned to a copy. The source table must already belong to a data set, since
            /// its DataSet is dereferenced for each comparison.
            /// </summary>
            protected registryDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                // Locales are compared by their culture names (e.g. "en-US"), so two distinct
                // CultureInfo objects for the same culture count as equal and nothing is copied.
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            /// <summary>Key numbering the rows of an element that holds nested elements; not written to the XML.</summary>
            protected void AddKey(string columnName) {
                // With the default auto-increment seed 0 and step 1 the first three rows get 0, 1
                // and 2; Unique adds a unique constraint to the table, and AllowDBNull false makes
                // a row that somehow lacks a value fail when it is added.
                global::System.Data.DataColumn column = new global::System.Data.DataColumn(columnName, typeof(int), null, global::System.Data.MappingType.Hidden);
                column.AutoIncrement = true;
                column.AllowDBNull = false;
                column.Unique = true;
                this.Columns.Add(column);
            }
            
            /// <summary>Key of the parent element a nested element stands in; taken from the nesting, not written to the XML.</summary>
            protected void AddHidden(string columnName) {
                // The type follows the name: "encodings_Id" ends in _Id and becomes int to match
                // the AddKey column it refers to, while "name" or "name_0" becomes string.
                // EndsWith is case-sensitive here, so a name such as "encodings_ID" would be typed
                // string.
                this.Columns.Add(new global::System.Data.DataColumn(columnName, columnName.EndsWith("_Id") ? typeof(int) : typeof(string), null, global::System.Data.MappingType.Hidden));
            }
            
            /// <summary>Attribute of the element (unqualified, as the registry file writes it).</summary>
            protected void AddAttribute(string columnName) {
                global::System.Data.DataColumn column = new global::System.Data.DataColumn(columnName, typeof(string), null, global::System.Data.MappingType.Attribute);
                // An empty namespace keeps the attribute unqualified even when the table has a
                // Namespace of its own, which the column would otherwise take over.
                column.Namespace = "";
                this.Columns.Add(column);
            }
        }
    }
}
