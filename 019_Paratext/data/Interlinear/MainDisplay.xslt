<?xml version="1.0" encoding="utf-8"?>
<!-- Shows an interlinearized verse (the USX with its clumps and punctuation from InterlinearVerseCreator): each word
     over its glosses. Links the window handles: wordmenu:cluster, glossmenu:cluster:lexeme, chain:index:length (join
     the words either side of a gap into a phrase), unchain:index:length (split a phrase at a gap) and
     punct:index:length:text:glossText (the text shown between words in the gloss line). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:extensions="urn:extensions"
	exclude-result-prefixes="extensions">
	<xsl:output method="html" encoding="utf-8"/>
	<xsl:param name="displayParses" select="true()"/>

	<xsl:template match="/">
		<div class="interlinear">
			<xsl:apply-templates/>
		</div>
	</xsl:template>

	<xsl:template match="book | chapter[@eid] | verse[@eid] | note | figure"/>

	<xsl:template match="chapter[@number]">
		<div class="chapter"><xsl:value-of select="@number"/></div>
	</xsl:template>

	<xsl:template match="verse[@number]">
		<span class="verse"><xsl:value-of select="@number"/></span>
	</xsl:template>

	<xsl:template match="para">
		<div class="para {@style}">
			<xsl:apply-templates/>
		</div>
	</xsl:template>

	<xsl:template match="clump">
		<span class="clump">
			<xsl:for-each select="phrase/cluster">
				<span class="phrase">
					<xsl:apply-templates select="lexeme" mode="gloss"/>
				</span>
			</xsl:for-each>
			<xsl:apply-templates select="words/*"/>
		</span>
	</xsl:template>

	<xsl:template match="clumpword">
		<span class="word">
			<a class="text" href="wordmenu:{extensions:UriEscapeDataString(word/cluster/@id)}"><xsl:value-of select="@text"/></a>
			<xsl:if test="$displayParses and parse/cluster">
				<span class="parse">
					<xsl:for-each select="parse/cluster/lexeme">
						<span class="morph"><xsl:value-of select="display"/></span>
					</xsl:for-each>
				</span>
				<span class="parsegloss">
					<xsl:apply-templates select="parse/cluster/lexeme" mode="gloss"/>
				</span>
			</xsl:if>
			<xsl:if test="not(../../phrase)">
				<span class="wordgloss">
					<xsl:apply-templates select="word/cluster/lexeme" mode="gloss"/>
				</span>
			</xsl:if>
		</span>
	</xsl:template>

	<!-- One gloss of a lexeme, coloured by how it was chosen; ??? where there is none -->
	<xsl:template match="lexeme" mode="gloss">
		<a class="gloss {@glossstate} guess-{../@isGuess}" href="glossmenu:{extensions:UriEscapeDataString(../@id)}:{@lexemenum}">
			<xsl:choose>
				<xsl:when test="casedgloss != ''"><xsl:value-of select="casedgloss"/></xsl:when>
				<xsl:otherwise>???</xsl:otherwise>
			</xsl:choose>
		</a>
	</xsl:template>

	<xsl:template match="gap">
		<a class="gap" href="unchain:{@index}:{@length}" title="{extensions:Localize('Unlink phrase')}">
			<xsl:value-of select="."/>
		</a>
	</xsl:template>

	<xsl:template match="punct">
		<span class="punct">
			<span class="text">
				<xsl:value-of select="before"/>
				<xsl:if test="@phrasegap = 'true'">
					<a class="chain" href="chain:{@index}:{@length}" title="{extensions:Localize('Link as phrase')}">+</a>
				</xsl:if>
			</span>
			<a class="punctgloss" href="punct:{@index}:{@length}:{extensions:UriEscapeDataString(before)}:{extensions:UriEscapeDataString(after)}">
				<xsl:choose>
					<xsl:when test="normalize-space(after) != ''"><xsl:value-of select="after"/></xsl:when>
					<xsl:otherwise>&#160;</xsl:otherwise>
				</xsl:choose>
			</a>
		</span>
	</xsl:template>
</xsl:stylesheet>
