namespace ECInterfaces {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Diagnostics.DebuggerStepThrough()]
    [global::System.ComponentModel.ToolboxItem(true)]
    public partial class mappingRegistry : global::System.Data.DataSet {
        private encodingsDataTable tableencodings;

        private encodingDataTable tableencoding;

        private defineMappingDataTable tabledefineMapping;

        private encodingMappingsDataTable tableencodingMappings;

        private encodingMappingDataTable tableencodingMapping;

        private aliasesDataTable tablealiases;

        private aliasDataTable tablealias;

        private encodingPropertiesDataTable tableencodingProperties;

        private encodingPropertyDataTable tableencodingProperty;

        private rangeCoverageDataTable tablerangeCoverage;

        private mappingsDataTable tablemappings;

        private mappingDataTable tablemapping;

        private uiNamesDataTable tableuiNames;

        private uiNameDataTable tableuiName;

        private specsDataTable tablespecs;

        private specDataTable tablespec;

        private stepsDataTable tablesteps;

        private stepDataTable tablestep;

        private specPropertiesDataTable tablespecProperties;

        private specPropertyDataTable tablespecProperty;

        private mappingPropertiesDataTable tablemappingProperties;

        private mappingPropertyDataTable tablemappingProperty;

        private fontMappingsDataTable tablefontMappings;

        private fontMappingDataTable tablefontMapping;

        private fontsDataTable tablefonts;

        private fontDataTable tablefont;

        private fontPropertiesDataTable tablefontProperties;

        private fontPropertyDataTable tablefontProperty;

        private fontEncodingsDataTable tablefontEncodings;

        private fontEncodingDataTable tablefontEncoding;

        private implementationsDataTable tableimplementations;

        private platformDataTable tableplatform;

        private implementDataTable tableimplement;

        private global::System.Data.DataRelation relationencodingMappings_encodingMapping;

        private global::System.Data.DataRelation relationaliases_alias;

        private global::System.Data.DataRelation relationencodingProperties_encodingProperty;

        private global::System.Data.DataRelation relationencoding_defineMapping;

        private global::System.Data.DataRelation relationencoding_encodingMappings;

        private global::System.Data.DataRelation relationencoding_aliases;

        private global::System.Data.DataRelation relationencoding_encodingProperties;

        private global::System.Data.DataRelation relationencoding_rangeCoverage;

        private global::System.Data.DataRelation relationencodings_encoding;

        private global::System.Data.DataRelation relationuiNames_uiName;

        private global::System.Data.DataRelation relationsteps_step;

        private global::System.Data.DataRelation relationspecProperties_specProperty;

        private global::System.Data.DataRelation relationspec_steps;

        private global::System.Data.DataRelation relationspec_specProperties;

        private global::System.Data.DataRelation relationspecs_spec;

        private global::System.Data.DataRelation relationmappingProperties_mappingProperty;

        private global::System.Data.DataRelation relationfontMappings_fontMapping;

        private global::System.Data.DataRelation relationmapping_uiNames;

        private global::System.Data.DataRelation relationmapping_specs;

        private global::System.Data.DataRelation relationmapping_mappingProperties;

        private global::System.Data.DataRelation relationmapping_fontMappings;

        private global::System.Data.DataRelation relationmappings_mapping;

        private global::System.Data.DataRelation relationfontProperties_fontProperty;

        private global::System.Data.DataRelation relationfontEncodings_fontEncoding;

        private global::System.Data.DataRelation relationfont_fontProperties;

        private global::System.Data.DataRelation relationfont_fontEncodings;

        private global::System.Data.DataRelation relationfonts_font;

        private global::System.Data.DataRelation relationplatform_implement;

        private global::System.Data.DataRelation relationimplementations_platform;

        private global::System.Data.DataRelation relationdefineMappingRef;

        private global::System.Data.DataRelation relationencodingMappingRef;

        private global::System.Data.DataRelation relationmappingStep;

        private global::System.Data.DataRelation relationfontEncodingRef;

        public mappingRegistry() {
            this.InitClass();
            global::System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler1 = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
            this.Tables.CollectionChanged += schemaChangedHandler1;
            this.Relations.CollectionChanged += schemaChangedHandler1;
        }

        protected mappingRegistry(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) {
            string strSchema = ((string)(info.GetValue("XmlSchema", typeof(string))));
            if ((strSchema != null)) {
                global::System.Data.DataSet ds = new global::System.Data.DataSet();
                ds.ReadXmlSchema(new global::System.Xml.XmlTextReader(new global::System.IO.StringReader(strSchema)));
                if ((ds.Tables["encodings"] != null)) {
                    base.Tables.Add(new encodingsDataTable(ds.Tables["encodings"]));
                }
                if ((ds.Tables["encoding"] != null)) {
                    base.Tables.Add(new encodingDataTable(ds.Tables["encoding"]));
                }
                if ((ds.Tables["defineMapping"] != null)) {
                    base.Tables.Add(new defineMappingDataTable(ds.Tables["defineMapping"]));
                }
                if ((ds.Tables["encodingMappings"] != null)) {
                    base.Tables.Add(new encodingMappingsDataTable(ds.Tables["encodingMappings"]));
                }
                if ((ds.Tables["encodingMapping"] != null)) {
                    base.Tables.Add(new encodingMappingDataTable(ds.Tables["encodingMapping"]));
                }
                if ((ds.Tables["aliases"] != null)) {
                    base.Tables.Add(new aliasesDataTable(ds.Tables["aliases"]));
                }
                if ((ds.Tables["alias"] != null)) {
                    base.Tables.Add(new aliasDataTable(ds.Tables["alias"]));
                }
                if ((ds.Tables["encodingProperties"] != null)) {
                    base.Tables.Add(new encodingPropertiesDataTable(ds.Tables["encodingProperties"]));
                }
                if ((ds.Tables["encodingProperty"] != null)) {
                    base.Tables.Add(new encodingPropertyDataTable(ds.Tables["encodingProperty"]));
                }
                if ((ds.Tables["rangeCoverage"] != null)) {
                    base.Tables.Add(new rangeCoverageDataTable(ds.Tables["rangeCoverage"]));
                }
                if ((ds.Tables["mappings"] != null)) {
                    base.Tables.Add(new mappingsDataTable(ds.Tables["mappings"]));
                }
                if ((ds.Tables["mapping"] != null)) {
                    base.Tables.Add(new mappingDataTable(ds.Tables["mapping"]));
                }
                if ((ds.Tables["uiNames"] != null)) {
                    base.Tables.Add(new uiNamesDataTable(ds.Tables["uiNames"]));
                }
                if ((ds.Tables["uiName"] != null)) {
                    base.Tables.Add(new uiNameDataTable(ds.Tables["uiName"]));
                }
                if ((ds.Tables["specs"] != null)) {
                    base.Tables.Add(new specsDataTable(ds.Tables["specs"]));
                }
                if ((ds.Tables["spec"] != null)) {
                    base.Tables.Add(new specDataTable(ds.Tables["spec"]));
                }
                if ((ds.Tables["steps"] != null)) {
                    base.Tables.Add(new stepsDataTable(ds.Tables["steps"]));
                }
                if ((ds.Tables["step"] != null)) {
                    base.Tables.Add(new stepDataTable(ds.Tables["step"]));
                }
                if ((ds.Tables["specProperties"] != null)) {
                    base.Tables.Add(new specPropertiesDataTable(ds.Tables["specProperties"]));
                }
                if ((ds.Tables["specProperty"] != null)) {
                    base.Tables.Add(new specPropertyDataTable(ds.Tables["specProperty"]));
                }
                if ((ds.Tables["mappingProperties"] != null)) {
                    base.Tables.Add(new mappingPropertiesDataTable(ds.Tables["mappingProperties"]));
                }
                if ((ds.Tables["mappingProperty"] != null)) {
                    base.Tables.Add(new mappingPropertyDataTable(ds.Tables["mappingProperty"]));
                }
                if ((ds.Tables["fontMappings"] != null)) {
                    base.Tables.Add(new fontMappingsDataTable(ds.Tables["fontMappings"]));
                }
                if ((ds.Tables["fontMapping"] != null)) {
                    base.Tables.Add(new fontMappingDataTable(ds.Tables["fontMapping"]));
                }
                if ((ds.Tables["fonts"] != null)) {
                    base.Tables.Add(new fontsDataTable(ds.Tables["fonts"]));
                }
                if ((ds.Tables["font"] != null)) {
                    base.Tables.Add(new fontDataTable(ds.Tables["font"]));
                }
                if ((ds.Tables["fontProperties"] != null)) {
                    base.Tables.Add(new fontPropertiesDataTable(ds.Tables["fontProperties"]));
                }
                if ((ds.Tables["fontProperty"] != null)) {
                    base.Tables.Add(new fontPropertyDataTable(ds.Tables["fontProperty"]));
                }
                if ((ds.Tables["fontEncodings"] != null)) {
                    base.Tables.Add(new fontEncodingsDataTable(ds.Tables["fontEncodings"]));
                }
                if ((ds.Tables["fontEncoding"] != null)) {
                    base.Tables.Add(new fontEncodingDataTable(ds.Tables["fontEncoding"]));
                }
                if ((ds.Tables["implementations"] != null)) {
                    base.Tables.Add(new implementationsDataTable(ds.Tables["implementations"]));
                }
                if ((ds.Tables["platform"] != null)) {
                    base.Tables.Add(new platformDataTable(ds.Tables["platform"]));
                }
                if ((ds.Tables["implement"] != null)) {
                    base.Tables.Add(new implementDataTable(ds.Tables["implement"]));
                }
                this.DataSetName = ds.DataSetName;
                this.Prefix = ds.Prefix;
                this.Namespace = ds.Namespace;
                this.Locale = ds.Locale;
                this.CaseSensitive = ds.CaseSensitive;
                this.EnforceConstraints = ds.EnforceConstraints;
                this.Merge(ds, false, global::System.Data.MissingSchemaAction.Add);
                this.InitVars();
            }
            else {
                this.InitClass();
            }
            this.GetSerializationData(info, context);
            global::System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
            this.Tables.CollectionChanged += schemaChangedHandler;
            this.Relations.CollectionChanged += schemaChangedHandler;
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public encodingsDataTable encodings {
            get {
                return this.tableencodings;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public encodingDataTable encoding {
            get {
                return this.tableencoding;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public defineMappingDataTable defineMapping {
            get {
                return this.tabledefineMapping;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public encodingMappingsDataTable encodingMappings {
            get {
                return this.tableencodingMappings;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public encodingMappingDataTable encodingMapping {
            get {
                return this.tableencodingMapping;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public aliasesDataTable aliases {
            get {
                return this.tablealiases;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public aliasDataTable alias {
            get {
                return this.tablealias;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public encodingPropertiesDataTable encodingProperties {
            get {
                return this.tableencodingProperties;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public encodingPropertyDataTable encodingProperty {
            get {
                return this.tableencodingProperty;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public rangeCoverageDataTable rangeCoverage {
            get {
                return this.tablerangeCoverage;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public mappingsDataTable mappings {
            get {
                return this.tablemappings;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public mappingDataTable mapping {
            get {
                return this.tablemapping;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public uiNamesDataTable uiNames {
            get {
                return this.tableuiNames;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public uiNameDataTable uiName {
            get {
                return this.tableuiName;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public specsDataTable specs {
            get {
                return this.tablespecs;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public specDataTable spec {
            get {
                return this.tablespec;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public stepsDataTable steps {
            get {
                return this.tablesteps;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public stepDataTable step {
            get {
                return this.tablestep;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public specPropertiesDataTable specProperties {
            get {
                return this.tablespecProperties;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public specPropertyDataTable specProperty {
            get {
                return this.tablespecProperty;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public mappingPropertiesDataTable mappingProperties {
            get {
                return this.tablemappingProperties;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public mappingPropertyDataTable mappingProperty {
            get {
                return this.tablemappingProperty;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public fontMappingsDataTable fontMappings {
            get {
                return this.tablefontMappings;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public fontMappingDataTable fontMapping {
            get {
                return this.tablefontMapping;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public fontsDataTable fonts {
            get {
                return this.tablefonts;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public fontDataTable font {
            get {
                return this.tablefont;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public fontPropertiesDataTable fontProperties {
            get {
                return this.tablefontProperties;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public fontPropertyDataTable fontProperty {
            get {
                return this.tablefontProperty;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public fontEncodingsDataTable fontEncodings {
            get {
                return this.tablefontEncodings;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public fontEncodingDataTable fontEncoding {
            get {
                return this.tablefontEncoding;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public implementationsDataTable implementations {
            get {
                return this.tableimplementations;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public platformDataTable platform {
            get {
                return this.tableplatform;
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public implementDataTable implement {
            get {
                return this.tableimplement;
            }
        }

        public override global::System.Data.DataSet Clone() {
            mappingRegistry cln = ((mappingRegistry)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        protected override bool ShouldSerializeTables() {
            return false;
        }

        protected override bool ShouldSerializeRelations() {
            return false;
        }

        protected override void ReadXmlSerializable(global::System.Xml.XmlReader reader) {
            this.Reset();
            global::System.Data.DataSet ds = new global::System.Data.DataSet();
            ds.ReadXml(reader);
            if ((ds.Tables["encodings"] != null)) {
                base.Tables.Add(new encodingsDataTable(ds.Tables["encodings"]));
            }
            if ((ds.Tables["encoding"] != null)) {
                base.Tables.Add(new encodingDataTable(ds.Tables["encoding"]));
            }
            if ((ds.Tables["defineMapping"] != null)) {
                base.Tables.Add(new defineMappingDataTable(ds.Tables["defineMapping"]));
            }
            if ((ds.Tables["encodingMappings"] != null)) {
                base.Tables.Add(new encodingMappingsDataTable(ds.Tables["encodingMappings"]));
            }
            if ((ds.Tables["encodingMapping"] != null)) {
                base.Tables.Add(new encodingMappingDataTable(ds.Tables["encodingMapping"]));
            }
            if ((ds.Tables["aliases"] != null)) {
                base.Tables.Add(new aliasesDataTable(ds.Tables["aliases"]));
            }
            if ((ds.Tables["alias"] != null)) {
                base.Tables.Add(new aliasDataTable(ds.Tables["alias"]));
            }
            if ((ds.Tables["encodingProperties"] != null)) {
                base.Tables.Add(new encodingPropertiesDataTable(ds.Tables["encodingProperties"]));
            }
            if ((ds.Tables["encodingProperty"] != null)) {
                base.Tables.Add(new encodingPropertyDataTable(ds.Tables["encodingProperty"]));
            }
            if ((ds.Tables["rangeCoverage"] != null)) {
                base.Tables.Add(new rangeCoverageDataTable(ds.Tables["rangeCoverage"]));
            }
            if ((ds.Tables["mappings"] != null)) {
                base.Tables.Add(new mappingsDataTable(ds.Tables["mappings"]));
            }
            if ((ds.Tables["mapping"] != null)) {
                base.Tables.Add(new mappingDataTable(ds.Tables["mapping"]));
            }
            if ((ds.Tables["uiNames"] != null)) {
                base.Tables.Add(new uiNamesDataTable(ds.Tables["uiNames"]));
            }
            if ((ds.Tables["uiName"] != null)) {
                base.Tables.Add(new uiNameDataTable(ds.Tables["uiName"]));
            }
            if ((ds.Tables["specs"] != null)) {
                base.Tables.Add(new specsDataTable(ds.Tables["specs"]));
            }
            if ((ds.Tables["spec"] != null)) {
                base.Tables.Add(new specDataTable(ds.Tables["spec"]));
            }
            if ((ds.Tables["steps"] != null)) {
                base.Tables.Add(new stepsDataTable(ds.Tables["steps"]));
            }
            if ((ds.Tables["step"] != null)) {
                base.Tables.Add(new stepDataTable(ds.Tables["step"]));
            }
            if ((ds.Tables["specProperties"] != null)) {
                base.Tables.Add(new specPropertiesDataTable(ds.Tables["specProperties"]));
            }
            if ((ds.Tables["specProperty"] != null)) {
                base.Tables.Add(new specPropertyDataTable(ds.Tables["specProperty"]));
            }
            if ((ds.Tables["mappingProperties"] != null)) {
                base.Tables.Add(new mappingPropertiesDataTable(ds.Tables["mappingProperties"]));
            }
            if ((ds.Tables["mappingProperty"] != null)) {
                base.Tables.Add(new mappingPropertyDataTable(ds.Tables["mappingProperty"]));
            }
            if ((ds.Tables["fontMappings"] != null)) {
                base.Tables.Add(new fontMappingsDataTable(ds.Tables["fontMappings"]));
            }
            if ((ds.Tables["fontMapping"] != null)) {
                base.Tables.Add(new fontMappingDataTable(ds.Tables["fontMapping"]));
            }
            if ((ds.Tables["fonts"] != null)) {
                base.Tables.Add(new fontsDataTable(ds.Tables["fonts"]));
            }
            if ((ds.Tables["font"] != null)) {
                base.Tables.Add(new fontDataTable(ds.Tables["font"]));
            }
            if ((ds.Tables["fontProperties"] != null)) {
                base.Tables.Add(new fontPropertiesDataTable(ds.Tables["fontProperties"]));
            }
            if ((ds.Tables["fontProperty"] != null)) {
                base.Tables.Add(new fontPropertyDataTable(ds.Tables["fontProperty"]));
            }
            if ((ds.Tables["fontEncodings"] != null)) {
                base.Tables.Add(new fontEncodingsDataTable(ds.Tables["fontEncodings"]));
            }
            if ((ds.Tables["fontEncoding"] != null)) {
                base.Tables.Add(new fontEncodingDataTable(ds.Tables["fontEncoding"]));
            }
            if ((ds.Tables["implementations"] != null)) {
                base.Tables.Add(new implementationsDataTable(ds.Tables["implementations"]));
            }
            if ((ds.Tables["platform"] != null)) {
                base.Tables.Add(new platformDataTable(ds.Tables["platform"]));
            }
            if ((ds.Tables["implement"] != null)) {
                base.Tables.Add(new implementDataTable(ds.Tables["implement"]));
            }
            this.DataSetName = ds.DataSetName;
            this.Prefix = ds.Prefix;
            this.Namespace = ds.Namespace;
            this.Locale = ds.Locale;
            this.CaseSensitive = ds.CaseSensitive;
            this.EnforceConstraints = ds.EnforceConstraints;
            this.Merge(ds, false, global::System.Data.MissingSchemaAction.Add);
            this.InitVars();
        }

        protected override global::System.Xml.Schema.XmlSchema GetSchemaSerializable() {
            global::System.IO.MemoryStream stream = new global::System.IO.MemoryStream();
            this.WriteXmlSchema(new global::System.Xml.XmlTextWriter(stream, null));
            stream.Position = 0;
            return global::System.Xml.Schema.XmlSchema.Read(new global::System.Xml.XmlTextReader(stream), null);
        }
    }
}
