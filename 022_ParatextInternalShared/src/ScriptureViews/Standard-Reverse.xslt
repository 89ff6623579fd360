<?xml version="1.0" encoding="utf-8"?>
<!--
Reverse of the standard scripture view: the edited XHTML back to USFM, read as the editors read it
(UsfmHtmlUtilitiesUI.GetUsfmAfter): the text of elements not of class "exclude", the USFM in "usfm:" comments,
"\TAG " and "\TAG*" around elements of class usfmclosed ("\TAG " before usfmopen ones, "+" when nested) and
a line break for each div.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:ext="urn:extensions" exclude-result-prefixes="ext">
	<xsl:output method="text" encoding="utf-8"/>

	<xsl:template match="/">
		<xsl:apply-templates/>
	</xsl:template>

	<xsl:template name="tag">
		<xsl:variable name="afterPrefix" select="substring-after(concat(' ', @class), ' usfm_')"/>
		<xsl:choose>
			<xsl:when test="contains($afterPrefix, ' ')"><xsl:value-of select="substring-before($afterPrefix, ' ')"/></xsl:when>
			<xsl:otherwise><xsl:value-of select="$afterPrefix"/></xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="*[contains(@class, 'exclude')]"/>

	<xsl:template match="div">
		<xsl:if test="preceding::div">
			<xsl:text>&#10;</xsl:text>
		</xsl:if>
		<xsl:apply-templates/>
	</xsl:template>

	<xsl:template match="*[contains(@class, 'usfmclosed') or contains(@class, 'usfmopen')]">
		<xsl:variable name="tag">
			<xsl:if test="contains(@class, 'nested')">+</xsl:if>
			<xsl:call-template name="tag"/>
		</xsl:variable>
		<xsl:value-of select="concat('\', $tag, ' ')"/>
		<xsl:apply-templates/>
		<xsl:if test="contains(@class, 'usfmclosed')">
			<xsl:value-of select="concat('\', $tag, '*')"/>
		</xsl:if>
	</xsl:template>

	<xsl:template match="comment()">
		<xsl:if test="starts-with(., 'usfm:')">
			<xsl:value-of select="ext:UnescapeComment(substring-after(., 'usfm:'))"/>
		</xsl:if>
	</xsl:template>

	<xsl:template match="text()">
		<xsl:value-of select="."/>
	</xsl:template>
</xsl:stylesheet>
