<?xml version="1.0" encoding="utf-8"?>
<!-- The reverse of WikiRegex.txt: turns an Answer's XML back into the wiki text it was made from. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="xml" omit-xml-declaration="yes" indent="no"/>

	<xsl:template match="/Answer">
		<Answer><xsl:apply-templates/></Answer>
	</xsl:template>

	<xsl:template match="link">{link:<xsl:value-of select="@target"/>}</xsl:template>
	<xsl:template match="b">'''<xsl:apply-templates/>'''</xsl:template>
	<xsl:template match="i">''<xsl:apply-templates/>''</xsl:template>
	<xsl:template match="p"><xsl:text>&#13;&#10;&#13;&#10;</xsl:text></xsl:template>
	<xsl:template match="br"><xsl:text>&#13;&#10;</xsl:text></xsl:template>
	<xsl:template match="error"/>
</xsl:stylesheet>
