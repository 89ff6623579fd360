<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the help items (HelpItems/HelpItem with Id, Question and the Answer made from the wiki text) into the help
     browser's page: each item a question link that shows or hides its answer. The "helpitem", "showhide:",
     "question" and empty "links" markup is what HelpManagerBase looks for to add the feedback links. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:extensions="urn:extensions"
	exclude-result-prefixes="extensions">
	<xsl:output method="xml" omit-xml-declaration="yes" indent="no"/>
	<xsl:param name="DataUrlBase"/>
	<xsl:param name="InitialSelection"/>
	<xsl:param name="CanAdd"/>
	<xsl:param name="CanEdit"/>
	<xsl:param name="CanDelete"/>
	<xsl:param name="IncludeHtmlDeclaration" select="true()"/>
	<xsl:param name="Language"/>
	<xsl:param name="FallbackLanguage"/>
	<xsl:param name="Zoom" select="1"/>

	<xsl:template match="/HelpItems">
		<xsl:choose>
			<xsl:when test="$IncludeHtmlDeclaration = true() or $IncludeHtmlDeclaration = 'true'">
				<html>
					<head>
						<meta charset="utf-8"/>
						<style>{$CSS}</style>
					</head>
					<body style="zoom: {$Zoom}">
						<xsl:call-template name="items"/>
					</body>
				</html>
			</xsl:when>
			<xsl:otherwise>
				<xsl:call-template name="items"/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template name="items">
		<xsl:if test="not(HelpItem)">
			<div class="normal"><xsl:value-of select="extensions:Localize('No help topics found')"/></div>
		</xsl:if>
		<xsl:apply-templates select="HelpItem"/>
	</xsl:template>

	<xsl:template match="HelpItem">
		<xsl:variable name="state">
			<xsl:choose>
				<xsl:when test="Id = $InitialSelection or TranslationLink = $InitialSelection">expanded</xsl:when>
				<xsl:otherwise>collapsed</xsl:otherwise>
			</xsl:choose>
		</xsl:variable>
		<div class="helpitem"><div class="questionline"><a href="showhide:{Id}" class="question"><xsl:value-of select="Question"/></a></div><div id="{Id}" class="{$state}"><div class="content"><xsl:apply-templates select="Answer/node()"/></div><div class="links"><xsl:text>  </xsl:text></div><xsl:if test="$CanEdit = true() or $CanEdit = 'true'"><div class="edit"><a href="edit:{Id}"><xsl:value-of select="extensions:Localize('Edit')"/></a></div></xsl:if></div></div>
	</xsl:template>

	<xsl:template match="link">
		<a href="link:{@target}"><xsl:value-of select="extensions:FindHelpItemQuestion(@target)"/></a>
	</xsl:template>

	<xsl:template match="error">
		<div style="color:red"><xsl:value-of select="."/></div>
	</xsl:template>

	<xsl:template match="b | i | p | br">
		<xsl:element name="{local-name()}"><xsl:apply-templates/></xsl:element>
	</xsl:template>

	<xsl:template match="text()">
		<xsl:value-of select="extensions:CleanNewLines(string(.))"/>
	</xsl:template>
</xsl:stylesheet>
