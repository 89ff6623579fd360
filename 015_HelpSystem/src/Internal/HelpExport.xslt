<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the help items into one plain page for export: every question as a heading with its answer below. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:extensions="urn:extensions"
	exclude-result-prefixes="extensions">
	<xsl:output method="xml" omit-xml-declaration="yes" indent="no"/>
	<xsl:param name="DataUrlBase"/>
	<xsl:param name="Language"/>
	<xsl:param name="FallbackLanguage"/>
	<xsl:param name="RightToLeft"/>

	<xsl:template match="/HelpItems">
		<html>
			<head><meta charset="utf-8"/></head>
			<body>
				<xsl:if test="$RightToLeft = true() or $RightToLeft = 'true'">
					<xsl:attribute name="dir">rtl</xsl:attribute>
				</xsl:if>
				<xsl:for-each select="HelpItem">
					<h2 id="{Id}"><xsl:value-of select="Question"/></h2>
					<div><xsl:apply-templates select="Answer/node()"/></div>
				</xsl:for-each>
			</body>
		</html>
	</xsl:template>

	<xsl:template match="link">
		<a href="#{@target}"><xsl:value-of select="extensions:FindHelpItemQuestion(@target)"/></a>
	</xsl:template>

	<xsl:template match="b | i | p | br">
		<xsl:element name="{local-name()}"><xsl:apply-templates/></xsl:element>
	</xsl:template>
</xsl:stylesheet>
