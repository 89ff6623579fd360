<?xml version="1.0" encoding="utf-8"?>
<!-- Turns an old (Paratext 6) renderings file into a TermRenderingsList. The old file holds one KeyTerm
     element per term: <KeyTerm Id="..." Renderings="a,b" Denials="GEN 1:1,3 2:4">notes</KeyTerm>. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:ext="urn:extensions"
  exclude-result-prefixes="ext">
  <xsl:param name="Versification" />
  <xsl:template match="/">
    <TermRenderingsList>
      <xsl:for-each select="//KeyTerm">
        <TermRendering Id="{@Id}" Guess="false">
          <Renderings><xsl:value-of select="ext:ConvertRenderings(string(@Renderings))" /></Renderings>
          <Glossary />
          <Changes />
          <Notes><xsl:value-of select="normalize-space(.)" /></Notes>
          <Denials>
            <xsl:call-template name="denials">
              <xsl:with-param name="list" select="normalize-space(ext:NormalizeReferences(string(@Denials)))" />
            </xsl:call-template>
          </Denials>
        </TermRendering>
      </xsl:for-each>
    </TermRenderingsList>
  </xsl:template>
  <xsl:template name="denials">
    <xsl:param name="list" />
    <xsl:if test="$list != ''">
      <xsl:choose>
        <xsl:when test="contains($list, ' ')">
          <Denial><xsl:value-of select="substring-before($list, ' ')" /></Denial>
          <xsl:call-template name="denials">
            <xsl:with-param name="list" select="substring-after($list, ' ')" />
          </xsl:call-template>
        </xsl:when>
        <xsl:otherwise><Denial><xsl:value-of select="$list" /></Denial></xsl:otherwise>
      </xsl:choose>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
