<?xml version="1.0" encoding="utf-8"?>
<!--
The standard scripture view: USX to the XHTML the scripture editors show and edit. The editors read the
USFM back from it (UsfmHtmlUtilitiesUI, UsfmUtils.js, Standard-Reverse.xslt): markers without visible form
are kept in comments "usfm:" + XsltExtensions.EscapeComment, character styles are spans of class
"usfm_TAG usfmclosed" (or "usfmopen" for the parts of a note that are not closed), shown text that is not
USFM is in elements of class "exclude".
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:ext="urn:extensions" exclude-result-prefixes="ext">
	<xsl:output method="xml" omit-xml-declaration="yes" indent="no" encoding="utf-8"/>

	<xsl:param name="showFootnotes" select="true()"/>
	<xsl:param name="showCrossReferences" select="true()"/>
	<!-- In a comparison: the side's changes not shown (add, remove or none) -->
	<xsl:param name="HideDiffOp" select="'none'"/>

	<xsl:template match="/usx">
		<div class="usfm">
			<xsl:apply-templates/>
		</div>
	</xsl:template>

	<xsl:template name="usfm">
		<xsl:param name="text"/>
		<xsl:comment>usfm:<xsl:value-of select="ext:EscapeComment($text)"/></xsl:comment>
	</xsl:template>

	<!-- The editors find a verse by its element's id, "cv" + chapter + "_" + verse; verse 0 of chapter 1 is the book's
	line, verse 0 of a later chapter its chapter number -->
	<xsl:template match="book">
		<div class="usfm_id" id="cv1_0">
			<xsl:call-template name="usfm">
				<xsl:with-param name="text" select="concat('\id ', @code, ' ')"/>
			</xsl:call-template>
			<span class="exclude"><xsl:value-of select="@code"/><xsl:text> </xsl:text></span>
			<xsl:apply-templates/>
		</div>
	</xsl:template>

	<xsl:template match="chapter[@number]">
		<div class="usfm_c">
			<xsl:if test="@number != '1'">
				<xsl:attribute name="id">cv<xsl:value-of select="@number"/>_0</xsl:attribute>
			</xsl:if>
			<xsl:call-template name="usfm">
				<xsl:with-param name="text" select="'\c '"/>
			</xsl:call-template>
			<span class="chapter"><xsl:value-of select="@number"/></span>
		</div>
		<!-- A comparison writes the chapter's paragraphs inside it -->
		<xsl:apply-templates/>
	</xsl:template>

	<!-- Text changed between two versions: added text holds its text, removed text its USFM in difftext -->
	<xsl:template match="text[@diffop]">
		<xsl:if test="@diffop != $HideDiffOp">
			<span class="diff{@diffop}">
				<xsl:choose>
					<xsl:when test="@difftext"><xsl:value-of select="@difftext"/></xsl:when>
					<xsl:otherwise><xsl:apply-templates/></xsl:otherwise>
				</xsl:choose>
			</span>
		</xsl:if>
	</xsl:template>

	<xsl:template match="para">
		<div class="usfm_{@style}">
			<xsl:call-template name="usfm">
				<xsl:with-param name="text" select="concat('\', @style, ' ')"/>
			</xsl:call-template>
			<xsl:apply-templates/>
		</div>
	</xsl:template>

	<xsl:template match="verse[@number]">
		<span class="verse usfm_v" id="cv{(ancestor::chapter[@number] | preceding::chapter[@number])[last()]/@number}_{@number}">
			<xsl:call-template name="usfm">
				<xsl:with-param name="text" select="'\v '"/>
			</xsl:call-template>
			<xsl:value-of select="@number"/>
		</span>
		<xsl:text> </xsl:text>
	</xsl:template>

	<!-- the ends of chapters and verses (USX 3 milestones) have no USFM of their own -->
	<xsl:template match="chapter[not(@number)] | verse[not(@number)]"/>

	<xsl:template match="note">
		<xsl:if test="(@style != 'x' and @style != 'ex' and $showFootnotes) or ((@style = 'x' or @style = 'ex') and $showCrossReferences)">
			<span class="usfm_{@style} usfmclosed note">
				<xsl:call-template name="usfm">
					<xsl:with-param name="text" select="concat(@caller, ' ')"/>
				</xsl:call-template>
				<xsl:apply-templates/>
			</span>
		</xsl:if>
	</xsl:template>

	<xsl:template match="char">
		<xsl:variable name="nested">
			<xsl:if test="parent::char"> nested</xsl:if>
		</xsl:variable>
		<xsl:variable name="form">
			<xsl:choose>
				<xsl:when test="parent::note and not(following-sibling::node()[1][self::text()])">usfmopen</xsl:when>
				<xsl:otherwise>usfmclosed</xsl:otherwise>
			</xsl:choose>
		</xsl:variable>
		<span class="usfm_{@style} {$form}{$nested}">
			<xsl:apply-templates/>
		</span>
	</xsl:template>

	<xsl:template match="text()">
		<xsl:value-of select="."/>
	</xsl:template>
</xsl:stylesheet>
