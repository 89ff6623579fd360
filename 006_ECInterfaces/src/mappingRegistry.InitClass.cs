namespace ECInterfaces {
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class mappingRegistry : global::System.Data.DataSet {
        
        private void InitClass() {
            this.DataSetName = "mappingRegistry";
            this.Prefix = "";
            this.Namespace = "http://schemas.example/computing/schemas/SOLTATROMappingRegistry.xsd";
            this.Locale = new global::System.Globalization.CultureInfo("en-US");
            this.CaseSensitive = false;
            this.EnforceConstraints = false;
            this.tableencodings = new encodingsDataTable();
            base.Tables.Add(this.tableencodings);
            this.tableencoding = new encodingDataTable();
            base.Tables.Add(this.tableencoding);
            this.tabledefineMapping = new defineMappingDataTable();
            base.Tables.Add(this.tabledefineMapping);
            this.tableencodingMappings = new encodingMappingsDataTable();
            base.Tables.Add(this.tableencodingMappings);
            this.tableencodingMapping = new encodingMappingDataTable();
            base.Tables.Add(this.tableencodingMapping);
            this.tablealiases = new aliasesDataTable();
            base.Tables.Add(this.tablealiases);
            this.tablealias = new aliasDataTable();
            base.Tables.Add(this.tablealias);
            this.tableencodingProperties = new encodingPropertiesDataTable();
            base.Tables.Add(this.tableencodingProperties);
            this.tableencodingProperty = new encodingPropertyDataTable();
            base.Tables.Add(this.tableencodingProperty);
            this.tablerangeCoverage = new rangeCoverageDataTable();
            base.Tables.Add(this.tablerangeCoverage);
            this.tablemappings = new mappingsDataTable();
            base.Tables.Add(this.tablemappings);
            this.tablemapping = new mappingDataTable();
            base.Tables.Add(this.tablemapping);
            this.tableuiNames = new uiNamesDataTable();
            base.Tables.Add(this.tableuiNames);
            this.tableuiName = new uiNameDataTable();
            base.Tables.Add(this.tableuiName);
            this.tablespecs = new specsDataTable();
            base.Tables.Add(this.tablespecs);
            this.tablespec = new specDataTable();
            base.Tables.Add(this.tablespec);
            this.tablesteps = new stepsDataTable();
            base.Tables.Add(this.tablesteps);
            this.tablestep = new stepDataTable();
            base.Tables.Add(this.tablestep);
            this.tablespecProperties = new specPropertiesDataTable();
            base.Tables.Add(this.tablespecProperties);
            this.tablespecProperty = new specPropertyDataTable();
            base.Tables.Add(this.tablespecProperty);
            this.tablemappingProperties = new mappingPropertiesDataTable();
            base.Tables.Add(this.tablemappingProperties);
            this.tablemappingProperty = new mappingPropertyDataTable();
            base.Tables.Add(this.tablemappingProperty);
            this.tablefontMappings = new fontMappingsDataTable();
            base.Tables.Add(this.tablefontMappings);
            this.tablefontMapping = new fontMappingDataTable();
            base.Tables.Add(this.tablefontMapping);
            this.tablefonts = new fontsDataTable();
            base.Tables.Add(this.tablefonts);
            this.tablefont = new fontDataTable();
            base.Tables.Add(this.tablefont);
            this.tablefontProperties = new fontPropertiesDataTable();
            base.Tables.Add(this.tablefontProperties);
            this.tablefontProperty = new fontPropertyDataTable();
            base.Tables.Add(this.tablefontProperty);
            this.tablefontEncodings = new fontEncodingsDataTable();
            base.Tables.Add(this.tablefontEncodings);
            this.tablefontEncoding = new fontEncodingDataTable();
            base.Tables.Add(this.tablefontEncoding);
            this.tableimplementations = new implementationsDataTable();
            base.Tables.Add(this.tableimplementations);
            this.tableplatform = new platformDataTable();
            base.Tables.Add(this.tableplatform);
            this.tableimplement = new implementDataTable();
            base.Tables.Add(this.tableimplement);
            global::System.Data.ForeignKeyConstraint fkc;
            fkc = new global::System.Data.ForeignKeyConstraint("encodings_encoding", new global::System.Data.DataColumn[] {
                        this.tableencodings.encodings_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableencoding.encodings_IdColumn});
            this.tableencoding.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("encoding_defineMapping", new global::System.Data.DataColumn[] {
                        this.tableencoding.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tabledefineMapping.name_0Column});
            this.tabledefineMapping.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("defineMappingRef", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tabledefineMapping.nameColumn});
            this.tabledefineMapping.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("encoding_encodingMappings", new global::System.Data.DataColumn[] {
                        this.tableencoding.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tableencodingMappings.nameColumn});
            this.tableencodingMappings.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("encodingMappings_encodingMapping", new global::System.Data.DataColumn[] {
                        this.tableencodingMappings.encodingMappings_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableencodingMapping.encodingMappings_IdColumn});
            this.tableencodingMapping.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("encodingMappingRef", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tableencodingMapping.nameColumn});
            this.tableencodingMapping.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("encoding_aliases", new global::System.Data.DataColumn[] {
                        this.tableencoding.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablealiases.nameColumn});
            this.tablealiases.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("aliases_alias", new global::System.Data.DataColumn[] {
                        this.tablealiases.aliases_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablealias.aliases_IdColumn});
            this.tablealias.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("encoding_encodingProperties", new global::System.Data.DataColumn[] {
                        this.tableencoding.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tableencodingProperties.nameColumn});
            this.tableencodingProperties.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("encodingProperties_encodingProperty", new global::System.Data.DataColumn[] {
                        this.tableencodingProperties.encodingProperties_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableencodingProperty.encodingProperties_IdColumn});
            this.tableencodingProperty.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("encoding_rangeCoverage", new global::System.Data.DataColumn[] {
                        this.tableencoding.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablerangeCoverage.nameColumn});
            this.tablerangeCoverage.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("mappings_mapping", new global::System.Data.DataColumn[] {
                        this.tablemappings.mappings_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablemapping.mappings_IdColumn});
            this.tablemapping.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("mapping_uiNames", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tableuiNames.nameColumn});
            this.tableuiNames.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("uiNames_uiName", new global::System.Data.DataColumn[] {
                        this.tableuiNames.uiNames_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableuiName.uiNames_IdColumn});
            this.tableuiName.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("mapping_specs", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablespecs.nameColumn});
            this.tablespecs.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("specs_spec", new global::System.Data.DataColumn[] {
                        this.tablespecs.specs_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablespec.specs_IdColumn});
            this.tablespec.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("spec_steps", new global::System.Data.DataColumn[] {
                        this.tablespec.spec_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablesteps.spec_IdColumn});
            this.tablesteps.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("steps_step", new global::System.Data.DataColumn[] {
                        this.tablesteps.steps_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablestep.steps_IdColumn});
            this.tablestep.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("mappingStep", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablestep.nameColumn});
            this.tablestep.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("spec_specProperties", new global::System.Data.DataColumn[] {
                        this.tablespec.spec_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablespecProperties.spec_IdColumn});
            this.tablespecProperties.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("specProperties_specProperty", new global::System.Data.DataColumn[] {
                        this.tablespecProperties.specProperties_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablespecProperty.specProperties_IdColumn});
            this.tablespecProperty.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("mapping_mappingProperties", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablemappingProperties.nameColumn});
            this.tablemappingProperties.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("mappingProperties_mappingProperty", new global::System.Data.DataColumn[] {
                        this.tablemappingProperties.mappingProperties_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablemappingProperty.mappingProperties_IdColumn});
            this.tablemappingProperty.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("mapping_fontMappings", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontMappings.nameColumn});
            this.tablefontMappings.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("fontMappings_fontMapping", new global::System.Data.DataColumn[] {
                        this.tablefontMappings.fontMappings_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontMapping.fontMappings_IdColumn});
            this.tablefontMapping.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("fonts_font", new global::System.Data.DataColumn[] {
                        this.tablefonts.fonts_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablefont.fonts_IdColumn});
            this.tablefont.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("font_fontProperties", new global::System.Data.DataColumn[] {
                        this.tablefont.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontProperties.nameColumn});
            this.tablefontProperties.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("fontProperties_fontProperty", new global::System.Data.DataColumn[] {
                        this.tablefontProperties.fontProperties_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontProperty.fontProperties_IdColumn});
            this.tablefontProperty.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("font_fontEncodings", new global::System.Data.DataColumn[] {
                        this.tablefont.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontEncodings.nameColumn});
            this.tablefontEncodings.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("fontEncodings_fontEncoding", new global::System.Data.DataColumn[] {
                        this.tablefontEncodings.fontEncodings_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontEncoding.fontEncodings_IdColumn});
            this.tablefontEncoding.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("fontEncodingRef", new global::System.Data.DataColumn[] {
                        this.tableencoding.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontEncoding.nameColumn});
            this.tablefontEncoding.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("implementations_platform", new global::System.Data.DataColumn[] {
                        this.tableimplementations.implementations_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableplatform.implementations_IdColumn});
            this.tableplatform.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("platform_implement", new global::System.Data.DataColumn[] {
                        this.tableplatform.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tableimplement.nameColumn});
            this.tableimplement.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            this.relationencodingMappings_encodingMapping = new global::System.Data.DataRelation("encodingMappings_encodingMapping", new global::System.Data.DataColumn[] {
                        this.tableencodingMappings.encodingMappings_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableencodingMapping.encodingMappings_IdColumn}, false);
            this.relationencodingMappings_encodingMapping.Nested = true;
            base.Relations.Add(this.relationencodingMappings_encodingMapping);
            this.relationaliases_alias = new global::System.Data.DataRelation("aliases_alias", new global::System.Data.DataColumn[] {
                        this.tablealiases.aliases_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablealias.aliases_IdColumn}, false);
            this.relationaliases_alias.Nested = true;
            base.Relations.Add(this.relationaliases_alias);
            this.relationencodingProperties_encodingProperty = new global::System.Data.DataRelation("encodingProperties_encodingProperty", new global::System.Data.DataColumn[] {
                        this.tableencodingProperties.encodingProperties_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableencodingProperty.encodingProperties_IdColumn}, false);
            this.relationencodingProperties_encodingProperty.Nested = true;
            base.Relations.Add(this.relationencodingProperties_encodingProperty);
            this.relationencoding_defineMapping = new global::System.Data.DataRelation("encoding_defineMapping", new global::System.Data.DataColumn[] {
                        this.tableencoding.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tabledefineMapping.name_0Column}, false);
            this.relationencoding_defineMapping.Nested = true;
            base.Relations.Add(this.relationencoding_defineMapping);
            this.relationencoding_encodingMappings = new global::System.Data.DataRelation("encoding_encodingMappings", new global::System.Data.DataColumn[] {
                        this.tableencoding.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tableencodingMappings.nameColumn}, false);
            this.relationencoding_encodingMappings.Nested = true;
            base.Relations.Add(this.relationencoding_encodingMappings);
            this.relationencoding_aliases = new global::System.Data.DataRelation("encoding_aliases", new global::System.Data.DataColumn[] {
                        this.tableencoding.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablealiases.nameColumn}, false);
            this.relationencoding_aliases.Nested = true;
            base.Relations.Add(this.relationencoding_aliases);
            this.relationencoding_encodingProperties = new global::System.Data.DataRelation("encoding_encodingProperties", new global::System.Data.DataColumn[] {
                        this.tableencoding.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tableencodingProperties.nameColumn}, false);
            this.relationencoding_encodingProperties.Nested = true;
            base.Relations.Add(this.relationencoding_encodingProperties);
            this.relationencoding_rangeCoverage = new global::System.Data.DataRelation("encoding_rangeCoverage", new global::System.Data.DataColumn[] {
                        this.tableencoding.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablerangeCoverage.nameColumn}, false);
            this.relationencoding_rangeCoverage.Nested = true;
            base.Relations.Add(this.relationencoding_rangeCoverage);
            this.relationencodings_encoding = new global::System.Data.DataRelation("encodings_encoding", new global::System.Data.DataColumn[] {
                        this.tableencodings.encodings_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableencoding.encodings_IdColumn}, false);
            this.relationencodings_encoding.Nested = true;
            base.Relations.Add(this.relationencodings_encoding);
            this.relationuiNames_uiName = new global::System.Data.DataRelation("uiNames_uiName", new global::System.Data.DataColumn[] {
                        this.tableuiNames.uiNames_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableuiName.uiNames_IdColumn}, false);
            this.relationuiNames_uiName.Nested = true;
            base.Relations.Add(this.relationuiNames_uiName);
            this.relationsteps_step = new global::System.Data.DataRelation("steps_step", new global::System.Data.DataColumn[] {
                        this.tablesteps.steps_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablestep.steps_IdColumn}, false);
            this.relationsteps_step.Nested = true;
            base.Relations.Add(this.relationsteps_step);
            this.relationspecProperties_specProperty = new global::System.Data.DataRelation("specProperties_specProperty", new global::System.Data.DataColumn[] {
                        this.tablespecProperties.specProperties_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablespecProperty.specProperties_IdColumn}, false);
            this.relationspecProperties_specProperty.Nested = true;
            base.Relations.Add(this.relationspecProperties_specProperty);
            this.relationspec_steps = new global::System.Data.DataRelation("spec_steps", new global::System.Data.DataColumn[] {
                        this.tablespec.spec_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablesteps.spec_IdColumn}, false);
            this.relationspec_steps.Nested = true;
            base.Relations.Add(this.relationspec_steps);
            this.relationspec_specProperties = new global::System.Data.DataRelation("spec_specProperties", new global::System.Data.DataColumn[] {
                        this.tablespec.spec_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablespecProperties.spec_IdColumn}, false);
            this.relationspec_specProperties.Nested = true;
            base.Relations.Add(this.relationspec_specProperties);
            this.relationspecs_spec = new global::System.Data.DataRelation("specs_spec", new global::System.Data.DataColumn[] {
                        this.tablespecs.specs_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablespec.specs_IdColumn}, false);
            this.relationspecs_spec.Nested = true;
            base.Relations.Add(this.relationspecs_spec);
            this.relationmappingProperties_mappingProperty = new global::System.Data.DataRelation("mappingProperties_mappingProperty", new global::System.Data.DataColumn[] {
                        this.tablemappingProperties.mappingProperties_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablemappingProperty.mappingProperties_IdColumn}, false);
            this.relationmappingProperties_mappingProperty.Nested = true;
            base.Relations.Add(this.relationmappingProperties_mappingProperty);
            this.relationfontMappings_fontMapping = new global::System.Data.DataRelation("fontMappings_fontMapping", new global::System.Data.DataColumn[] {
                        this.tablefontMappings.fontMappings_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontMapping.fontMappings_IdColumn}, false);
            this.relationfontMappings_fontMapping.Nested = true;
            base.Relations.Add(this.relationfontMappings_fontMapping);
            this.relationmapping_uiNames = new global::System.Data.DataRelation("mapping_uiNames", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tableuiNames.nameColumn}, false);
            this.relationmapping_uiNames.Nested = true;
            base.Relations.Add(this.relationmapping_uiNames);
            this.relationmapping_specs = new global::System.Data.DataRelation("mapping_specs", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablespecs.nameColumn}, false);
            this.relationmapping_specs.Nested = true;
            base.Relations.Add(this.relationmapping_specs);
            this.relationmapping_mappingProperties = new global::System.Data.DataRelation("mapping_mappingProperties", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablemappingProperties.nameColumn}, false);
            this.relationmapping_mappingProperties.Nested = true;
            base.Relations.Add(this.relationmapping_mappingProperties);
            this.relationmapping_fontMappings = new global::System.Data.DataRelation("mapping_fontMappings", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontMappings.nameColumn}, false);
            this.relationmapping_fontMappings.Nested = true;
            base.Relations.Add(this.relationmapping_fontMappings);
            this.relationmappings_mapping = new global::System.Data.DataRelation("mappings_mapping", new global::System.Data.DataColumn[] {
                        this.tablemappings.mappings_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablemapping.mappings_IdColumn}, false);
            this.relationmappings_mapping.Nested = true;
            base.Relations.Add(this.relationmappings_mapping);
            this.relationfontProperties_fontProperty = new global::System.Data.DataRelation("fontProperties_fontProperty", new global::System.Data.DataColumn[] {
                        this.tablefontProperties.fontProperties_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontProperty.fontProperties_IdColumn}, false);
            this.relationfontProperties_fontProperty.Nested = true;
            base.Relations.Add(this.relationfontProperties_fontProperty);
            this.relationfontEncodings_fontEncoding = new global::System.Data.DataRelation("fontEncodings_fontEncoding", new global::System.Data.DataColumn[] {
                        this.tablefontEncodings.fontEncodings_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontEncoding.fontEncodings_IdColumn}, false);
            this.relationfontEncodings_fontEncoding.Nested = true;
            base.Relations.Add(this.relationfontEncodings_fontEncoding);
            this.relationfont_fontProperties = new global::System.Data.DataRelation("font_fontProperties", new global::System.Data.DataColumn[] {
                        this.tablefont.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontProperties.nameColumn}, false);
            this.relationfont_fontProperties.Nested = true;
            base.Relations.Add(this.relationfont_fontProperties);
            this.relationfont_fontEncodings = new global::System.Data.DataRelation("font_fontEncodings", new global::System.Data.DataColumn[] {
                        this.tablefont.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontEncodings.nameColumn}, false);
            this.relationfont_fontEncodings.Nested = true;
            base.Relations.Add(this.relationfont_fontEncodings);
            this.relationfonts_font = new global::System.Data.DataRelation("fonts_font", new global::System.Data.DataColumn[] {
                        this.tablefonts.fonts_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablefont.fonts_IdColumn}, false);
            this.relationfonts_font.Nested = true;
            base.Relations.Add(this.relationfonts_font);
            this.relationplatform_implement = new global::System.Data.DataRelation("platform_implement", new global::System.Data.DataColumn[] {
                        this.tableplatform.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tableimplement.nameColumn}, false);
            this.relationplatform_implement.Nested = true;
            base.Relations.Add(this.relationplatform_implement);
            this.relationimplementations_platform = new global::System.Data.DataRelation("implementations_platform", new global::System.Data.DataColumn[] {
                        this.tableimplementations.implementations_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableplatform.implementations_IdColumn}, false);
            this.relationimplementations_platform.Nested = true;
            base.Relations.Add(this.relationimplementations_platform);
            this.relationdefineMappingRef = new global::System.Data.DataRelation("defineMappingRef", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tabledefineMapping.nameColumn}, false);
            base.Relations.Add(this.relationdefineMappingRef);
            this.relationencodingMappingRef = new global::System.Data.DataRelation("encodingMappingRef", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tableencodingMapping.nameColumn}, false);
            base.Relations.Add(this.relationencodingMappingRef);
            this.relationmappingStep = new global::System.Data.DataRelation("mappingStep", new global::System.Data.DataColumn[] {
                        this.tablemapping.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablestep.nameColumn}, false);
            base.Relations.Add(this.relationmappingStep);
            this.relationfontEncodingRef = new global::System.Data.DataRelation("fontEncodingRef", new global::System.Data.DataColumn[] {
                        this.tableencoding.nameColumn}, new global::System.Data.DataColumn[] {
                        this.tablefontEncoding.nameColumn}, false);
            base.Relations.Add(this.relationfontEncodingRef);
        }
        
        private bool ShouldSerializeencodings() {
            return false;
        }
        
        private bool ShouldSerializeencoding() {
            return false;
        }
        
        private bool ShouldSerializedefineMapping() {
            return false;
        }
        
        private bool ShouldSerializeencodingMappings() {
            return false;
        }
        
    }
}

#pragma warning restore 1591
