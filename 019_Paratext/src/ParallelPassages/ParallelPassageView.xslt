<?xml version="1.0" encoding="utf-8"?>
<!-- The parallel passages window's view: a passage (ParallelPassage.ToXml) as a table, a column per verse, a row per text -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:pp="urn:passageXslExtensions" exclude-result-prefixes="pp">
  <xsl:output method="html" indent="no"/>
  <xsl:param name="isDynamic" select="false()"/>

  <xsl:template match="/message">
    <p class="message"><xsl:value-of select="."/></p>
  </xsl:template>

  <xsl:template match="/ParallelPassages">
    <xsl:apply-templates select="ParallelPassage"/>
  </xsl:template>

  <xsl:template match="ParallelPassage">
    <table class="passage">
      <tr class="header">
        <th/>
        <xsl:for-each select="Verses/Verse">
          <th class="verse">
            <a class="reference" href="goto:{@verse}"><xsl:value-of select="@verse"/></a>
            <xsl:if test="@parallel != ''"><span class="parallel"><xsl:text> </xsl:text><xsl:value-of select="@parallel"/></span></xsl:if>
          </th>
        </xsl:for-each>
      </tr>
      <xsl:apply-templates select="Texts/Text"/>
    </table>
  </xsl:template>

  <xsl:template match="Text">
    <xsl:variable name="id" select="@scrTextId"/>
    <tr class="text {@viewType}">
      <th class="textname">
        <xsl:choose>
          <xsl:when test="@canApproveRow = 'true' and @allIgnored = 'false'">
            <a href="togglerow:{$id}">
              <xsl:attribute name="class">
                <xsl:choose>
                  <xsl:when test="@anyOutdated = 'true'">Outdated</xsl:when>
                  <xsl:when test="@allChecked = 'true'">Finished</xsl:when>
                  <xsl:otherwise>Unfinished</xsl:otherwise>
                </xsl:choose>
              </xsl:attribute>&#160;</a>
          </xsl:when>
          <xsl:when test="$isDynamic and @projectApprovable = 'true' and @viewType = 'row'">
            <a href="toggledynamic:{$id}" class="dynamic" title="{pp:Localize('Approve passages individually')}">&#160;</a>
          </xsl:when>
        </xsl:choose>
        <xsl:value-of select="@scrTextName"/>
        <xsl:if test="@collapsed = 'true'"><a class="expand" href="expandrow:{$id}">+</a></xsl:if>
        <xsl:if test="@collapsed = 'false'"><a class="collapse" href="collapserow:{$id}">-</a></xsl:if>
      </th>
      <xsl:if test="@collapsed != 'true'">
        <xsl:for-each select="ParallelVerse">
          <td class="{@status}" lang="{../@language}" title="{@tooltip}">
            <xsl:if test="../@rtl = 'true'"><xsl:attribute name="dir">rtl</xsl:attribute></xsl:if>
            <xsl:if test="@canApproveColumn = 'true' and (@status = 'UncheckedText' or @status = 'CheckedText' or @status = 'OutdatedText')">
              <a class="toggle {@status}" href="togglecolumn:{$id}|{@verse}">&#160;</a>
            </xsl:if>
            <xsl:if test="@status = 'OutdatedText'">
              <a class="viewdiffs" href="viewdiffs:{$id}|{@verse}" title="{pp:Localize('Show differences since verse was approved')}">&#160;</a>
            </xsl:if>
            <xsl:for-each select="Word">
              <span class="word"><xsl:value-of select="."/>
                <xsl:if test="@gloss"><span class="gloss"><xsl:value-of select="@gloss"/></span></xsl:if>
              </span>
              <xsl:text> </xsl:text>
            </xsl:for-each>
            <xsl:if test="@editLink and @verseEditable = 'true'">
              <a class="editlink" href="edit:{$id}|{@verse}"><xsl:value-of select="@editLink"/></a>
            </xsl:if>
          </td>
        </xsl:for-each>
      </xsl:if>
    </tr>
  </xsl:template>
</xsl:stylesheet>
