<?xml version="1.0" encoding="utf-8"?>
<!-- The popup menus of the interlinear window (PopupMenuXmlGenerator). Gloss menu: the lexeme's glosses (choose,
     edit, delete), guesses, and an input box for a new gloss (manualgloss). Word menu: the word's parses
     (select/delete) and entering a new parse. Links: verb:cluster:lexeme[:argument]. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:extensions="urn:extensions"
	exclude-result-prefixes="extensions">
	<xsl:output method="html" encoding="utf-8"/>
	<xsl:param name="ImagePath"/>

	<xsl:template match="glossmenu">
		<div class="menu">
			<div class="title"><xsl:value-of select="@display"/></div>
			<xsl:for-each select="gloss">
				<div class="item">
					<a class="gloss" href="gloss:{extensions:UriEscapeDataString(../@clusterid)}:{../@lexemenum}:{extensions:UriEscapeDataString(@senseid)}"><xsl:value-of select="."/></a>
					<a class="edit" href="editgloss:{extensions:UriEscapeDataString(../@clusterid)}:{../@lexemenum}:{extensions:UriEscapeDataString(@senseid)}"><xsl:value-of select="extensions:Localize('[edit]')"/></a>
					<a class="delete" href="deletegloss:{extensions:UriEscapeDataString(../@clusterid)}:{../@lexemenum}:{extensions:UriEscapeDataString(@senseid)}"><xsl:value-of select="extensions:Localize('[delete]')"/></a>
				</div>
			</xsl:for-each>
			<xsl:for-each select="guess">
				<div class="item">
					<a class="guess" href="guess:{extensions:UriEscapeDataString(../@clusterid)}:{../@lexemenum}:{extensions:UriEscapeDataString(.)}"><xsl:value-of select="."/></a>
				</div>
			</xsl:for-each>
			<form action="manualgloss:{extensions:UriEscapeDataString(@clusterid)}:{@lexemenum}">
				<input id="inputbox" type="text" value="{@gloss}"/>
				<a class="enter" href="manualgloss:{extensions:UriEscapeDataString(@clusterid)}:{@lexemenum}">OK</a>
			</form>
		</div>
	</xsl:template>

	<xsl:template match="wordmenu">
		<div class="menu">
			<div class="title"><xsl:value-of select="@word"/></div>
			<xsl:for-each select="parse">
				<div class="item">
					<a class="parse confirmed-{@confirmed}" href="selectparse:{extensions:UriEscapeDataString(../@clusterid)}:{extensions:UriEscapeDataString(@id)}">
						<xsl:for-each select="lexeme">
							<xsl:if test="position() > 1"> </xsl:if>
							<xsl:value-of select="."/>
						</xsl:for-each>
					</a>
					<xsl:if test="@confirmed = 'true'">
						<a class="delete" href="deleteparse:{extensions:UriEscapeDataString(../@clusterid)}:{extensions:UriEscapeDataString(@id)}"><xsl:value-of select="extensions:Localize('[delete]')"/></a>
					</xsl:if>
				</div>
			</xsl:for-each>
			<div class="item">
				<a class="enter" href="enterparse:{extensions:UriEscapeDataString(@clusterid)}"><xsl:value-of select="extensions:Localize('Enter parse...')"/></a>
			</div>
		</div>
	</xsl:template>
</xsl:stylesheet>
