<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the USX of interlinearized text back into USFM for the output project: each clump of words becomes the
     glosses of its phrase or of its words (a word with no gloss stays as it is), each punctuation item the text
     given for the gloss line. Markers, verses and chapters are kept. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="text" encoding="utf-8"/>
	<xsl:param name="scrTextId"/>

	<xsl:template match="book">
		<xsl:text>\id </xsl:text>
		<xsl:value-of select="@code"/>
		<xsl:text> </xsl:text>
		<xsl:apply-templates/>
		<xsl:text>&#10;</xsl:text>
	</xsl:template>

	<xsl:template match="chapter[@number]">
		<xsl:text>&#10;\c </xsl:text>
		<xsl:value-of select="@number"/>
		<xsl:text>&#10;</xsl:text>
	</xsl:template>

	<xsl:template match="verse[@number]">
		<xsl:text>\v </xsl:text>
		<xsl:value-of select="@number"/>
		<xsl:text> </xsl:text>
	</xsl:template>

	<xsl:template match="chapter[@eid] | verse[@eid]"/>

	<xsl:template match="para | row | sidebar">
		<xsl:text>&#10;\</xsl:text>
		<xsl:value-of select="@style"/>
		<xsl:text> </xsl:text>
		<xsl:apply-templates/>
	</xsl:template>

	<xsl:template match="cell">
		<xsl:text>\</xsl:text>
		<xsl:value-of select="@style"/>
		<xsl:text> </xsl:text>
		<xsl:apply-templates/>
	</xsl:template>

	<xsl:template match="char | note | figure">
		<xsl:variable name="marker">
			<xsl:if test="parent::char">+</xsl:if>
			<xsl:value-of select="@style"/>
		</xsl:variable>
		<xsl:text>\</xsl:text>
		<xsl:value-of select="$marker"/>
		<xsl:text> </xsl:text>
		<xsl:if test="@caller">
			<xsl:value-of select="@caller"/>
			<xsl:text> </xsl:text>
		</xsl:if>
		<xsl:apply-templates/>
		<xsl:text>\</xsl:text>
		<xsl:value-of select="$marker"/>
		<xsl:text>*</xsl:text>
	</xsl:template>

	<xsl:template match="ms">
		<xsl:text>\</xsl:text>
		<xsl:value-of select="@style"/>
		<xsl:text>\*</xsl:text>
	</xsl:template>

	<xsl:template match="optbreak">
		<xsl:text>//</xsl:text>
	</xsl:template>

	<!-- A glossed phrase gives its glosses; otherwise each word gives its own -->
	<xsl:template match="clump">
		<xsl:choose>
			<xsl:when test="phrase/cluster/lexeme[casedgloss != '']">
				<xsl:call-template name="glosses">
					<xsl:with-param name="lexemes" select="phrase/cluster/lexeme[casedgloss != '']"/>
					<xsl:with-param name="separator" select="' '"/>
				</xsl:call-template>
			</xsl:when>
			<xsl:otherwise>
				<xsl:apply-templates select="words/*"/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="gap">
		<xsl:value-of select="."/>
	</xsl:template>

	<xsl:template match="clumpword">
		<xsl:choose>
			<xsl:when test="word/cluster/lexeme[casedgloss != '']">
				<xsl:call-template name="glosses">
					<xsl:with-param name="lexemes" select="word/cluster/lexeme[casedgloss != '']"/>
					<xsl:with-param name="separator" select="' '"/>
				</xsl:call-template>
			</xsl:when>
			<xsl:when test="parse/cluster/lexeme[casedgloss != '']">
				<xsl:call-template name="glosses">
					<xsl:with-param name="lexemes" select="parse/cluster/lexeme[casedgloss != '']"/>
					<xsl:with-param name="separator" select="'-'"/>
				</xsl:call-template>
			</xsl:when>
			<xsl:otherwise>
				<xsl:value-of select="@text"/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="punct">
		<xsl:value-of select="after"/>
	</xsl:template>

	<xsl:template name="glosses">
		<xsl:param name="lexemes"/>
		<xsl:param name="separator"/>
		<xsl:for-each select="$lexemes">
			<xsl:if test="position() > 1">
				<xsl:value-of select="$separator"/>
			</xsl:if>
			<xsl:value-of select="casedgloss"/>
		</xsl:for-each>
	</xsl:template>
</xsl:stylesheet>
