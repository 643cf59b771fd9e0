/*
 * Builds and refreshes a small table of upgrade rows under this object. InitStats creates one row
 * for each point type except BREAKTHROUGH: a localized label, a row of point buttons joined by a
 * line and, except for UNIQUE, a signed total of the upgraded values. Each button is named
 * "(row,column)". FindPassedUpgrades builds names in the same form from the screen's
 * UpgradedItems, and both InitStats and UpdateStats match them to decide which buttons show
 * PASSED. InitStats must run first, because it stores the upgrade, the screen and the total texts
 * that UpdateStats later rewrites in place. Prefabs come from the campaign cache when
 * MapFlowScript.Campaign exists and are otherwise loaded by path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Класс, описывающий отрисовку состояния улучшений для юнита в конкретный момент времени.
/// </summary>
public class UpgradeStats : MonoBehaviour
{
    /// <summary>
    /// Only a prefix: the point type and ".prefab" are appended, so each point type has its own
    /// point prefab.
    /// </summary>
    private const string UPGRADE_POINT_PREFAB = "Assets/Resources/GUI/Prefabs/Upgrade/UpgradePoints/UpgradePoint";
    private const string UPGRADE_LINE_PREFAB = "Assets/Resources/GUI/Prefabs/Upgrade/UpgradeLine.prefab";
    private const string UPGRADE_STATS_TEXT_PREFAB = "Assets/Resources/GUI/Prefabs/Upgrade/UpgradeStatsText.prefab";

    /// <summary>
    /// Окно апгрейда.
    /// </summary>
    private UpgradeScreen _screen;

    /// <summary>
    /// Улучшение.
    /// </summary>
    private UpgradeData _upgrade;

    /// <summary>
    /// One entry per row that got a total text, which is every row except BREAKTHROUGH and UNIQUE;
    /// InitStats fills it and UpdateStats reads it back.
    /// </summary>
    private List<UpgradeStatsResult> _result;

    /// <summary>
    /// Высота бара статистики.
    /// </summary>
    public float Height = 10f;

    /// <summary>
    /// Ширина бара статистики.
    /// </summary>
    public float Width = 20f;

    /// <summary>
    /// Какую часть статистики займет название типа.
    /// </summary>
    public float TextPercentage = 0.2f;

    /// <summary>
    /// Какую часть статистики займет очки апгрейдов.
    /// </summary>
    public float PointsPercentage = 0.4f;

    /// <summary>
    /// Инициализация данных о текущем состоянии для отображения.
    /// </summary>
    /// <param name="upgrade">Улучшение.</param>
    /// <param name="screen">Окно прокачки юнита.</param>
    public void InitStats(UpgradeData upgrade, UpgradeScreen screen)
    {
        // Replaced on every call, so UpdateStats only rewrites the totals created by the latest
        // InitStats.
        _result = new List<UpgradeStatsResult>();

        // Both must be set before FindPassedUpgrades is called below, since it reads them.
        _upgrade = upgrade;
        _screen = screen;

        // Each row is a quarter of Height tall; with the default Height of 10 a row is 2.5 units.
        var height = Height / 4;

        //определяем какое максимальное количество очков прокачки в одом столбце апгрейдов. столько будет очков и в каждой строке таблицы.
        var maxLength = 1;
        // The widest row sets the slot count shared by all rows, so every row uses one point
        // spacing; type 0 is skipped here along with BREAKTHROUGH.
        foreach (var type in upgrade.TypesOfPoints)
        {
            if (type == UpgradePointTypes.BREAKTHROUGH || type == 0)
                continue;

            var upgrades = upgrade.UpgradePoints.FindAll(upgr => upgr.Type == type);
            if (upgrades.Count > maxLength)
                maxLength = upgrades.Count;
        }

        //определяем ширину префаба точки прокачки. а также отступ между ними.
        var upgradePointWidth = Width * PointsPercentage / (maxLength + (maxLength - 1)/2);
        // The divisor is maxLength plus half the gaps, using integer division: with Width 20,
        // PointsPercentage 0.4 and maxLength 4 it is 4 + 1 = 5, giving 8 / 5 = 1.6. The result is
        // then capped at the row height so a point is never taller than its row.
        upgradePointWidth = upgradePointWidth > height ? height : upgradePointWidth;

        //загружаем префабы
        UnityEngine.Object upgradePrefab = null;
        UnityEngine.Object upgradeStatsPrefab = null;
        UnityEngine.Object lineUpgradePrefab = null;
        // Without a campaign these stay null and every object below is loaded by path instead.
        if (MapFlowScript.Campaign != null)
        {
            upgradeStatsPrefab = MapFlowScript.Campaign.GetPrefabFromCache(UPGRADE_STATS_TEXT_PREFAB);
            lineUpgradePrefab = MapFlowScript.Campaign.GetPrefabFromCache(UPGRADE_LINE_PREFAB);
        }

        // Computed once and compared against each button name as the buttons are created.
        var passedUpgradesPositions = FindPassedUpgrades();

        //перебираем все типы улучшений.
        var line = 0;
        foreach (var type in upgrade.TypesOfPoints)
        {
            // Only BREAKTHROUGH is skipped, exactly as in FindPassedUpgrades, so the line counters
            // match and the button names agree.
            if (type == UpgradePointTypes.BREAKTHROUGH)
                continue;

            var positions = upgrade.UpgradePoints.FindAll(up => up.Type == type);

            //определяем позицию строки с улучшениями.
            var posYline = Height - height*(line + 0.5f);
            // Rows run down from the top: row 0 sits at Height - height*0.5, e.g. 10 - 1.25 =
            // 8.75, and row 3 at 1.25. X is centered on zero, and the label starts a quarter row
            // in from the left edge.
            var posXline = height/4 - Width/2;

            //создаем и инициализируем данными текстовое название.
            GameObject typeName = null;
            if (upgradeStatsPrefab != null)
                typeName = Instantiate(upgradeStatsPrefab) as GameObject;
            else
                typeName = Utils.LoadAndInstantiateAssetByPath(UPGRADE_STATS_TEXT_PREFAB);

            typeName.transform.parent = transform;
            typeName.transform.localPosition = new Vector3(posXline, posYline, 0);
            var text = typeName.GetComponent<SpriteText>();
            // The label is the localized NameInStats of the first point of this type.
            text.Text = Zenmetor.Localization.Strings.GetString(upgrade.UpgradePoints.Find(up => up.Type == type).NameInStats);

            var scaler = typeName.GetComponent<TextScale>();
            // The label may take the TextPercentage share of the width, less half a row of
            // padding.
            scaler.maxWidth = Width*TextPercentage - height/2;
            scaler.maxHeight = height;
            scaler.Scale();

            //определяем позицию линии.
            posXline = Width * (TextPercentage - 0.5f);

            //создаем линию апгрейдов.
            var upgradesResult = 0f;
            // first and last keep the outer points, so the connecting line can be stretched
            // between them.
            var index = 0;
            GameObject last = null, first = null;
            foreach (var point in positions)
            {
                // The point area starts at Width*(TextPercentage-0.5), e.g. -6 with the defaults.
                // Each point moves half a slot, is placed, then moves a full slot, so the centers
                // sit one slot apart.
                posXline += upgradePointWidth / 2f;

                // Picks the cached prefab for this point's type, falling back to loading by path
                // below.
                upgradePrefab = MapFlowScript.Campaign != null ? MapFlowScript.Campaign.GetPrefabFromCache(UPGRADE_POINT_PREFAB + point.Type + ".prefab") : null;
                GameObject go = null;
                if (upgradePrefab != null)
                    go = Instantiate(upgradePrefab) as GameObject;
                else
                    go = Utils.LoadAndInstantiateAssetByPath(UPGRADE_POINT_PREFAB + point.Type + ".prefab");

                Utils.SetLayerToRenderers(go, Const.GUILayer);
                if (index == 0)
                    first = go;
                if (index == positions.Count - 1)
                    last = go;
                
                go.transform.parent = transform;
                go.transform.localPosition = new Vector3(posXline, posYline, 0);
                posXline += upgradePointWidth;

                var button = go.GetComponentInChildren<UIButton>();
                if (button != null)
                {
                    var material = button.transform.FindTransform("Plane").renderer; // вычисляем шейдер.
                    material.sharedMaterial = Instantiate(material.sharedMaterial) as Material; // создаем новый шейдер, чтобы их не затрагивать другие кнопки.
                    // All four holes are cleared first and then opened further down, depending on
                    // where the point sits in the row.
                    material.sharedMaterial.SetFloat("_UpHole", 0);
                    material.sharedMaterial.SetFloat("_DownHole", 0);
                    material.sharedMaterial.SetFloat("_RightHole", 0);
                    material.sharedMaterial.SetFloat("_LeftHole", 0);
                    // Reset to NULL first, then overwritten with PASSED or PASSIVE below.
                    _screen.SetUpgradeButtonState(material, UpgradeScreen.UpgradeButtonStates.NULL);

                    // This name is the key that FindPassedUpgrades and UpdateStats match against.
                    button.name = string.Format("({0},{1})", line, index);

                    //определяем размер кнопки.
                    var width = upgradePointWidth * 5 / 6;

                    // The row total sums the UpgradeValue of each point whose StringPosition
                    // appears in UpgradedItems.
                    if (_screen.UpgradedItems != null && _screen.UpgradedItems.Find(pnt => pnt == point.StringPosition) != null)
                        upgradesResult += point.UpgradeValue;

                    if (passedUpgradesPositions.Find(pos => pos == button.name) != null)
                        _screen.SetUpgradeButtonState(material, UpgradeScreen.UpgradeButtonStates.PASSED);
                    else
                        _screen.SetUpgradeButtonState(material, UpgradeScreen.UpgradeButtonStates.PASSIVE);
                    
                    // Scales the button so its height becomes 5/6 of a slot, leaving a gap before
                    // the next point.
                    button.transform.localScale = Vector3.one*width/button.height;

                    // The first point opens to the right, the last to the left and inner points
                    // both ways. A single point is both first and last, so it falls to the final
                    // branch and opens both sides.
                    if (index == 0 && index != positions.Count - 1)
                    {
                        material.sharedMaterial.SetFloat("_RightHole", 1);
                    }
                    else if (index != 0 && index == positions.Count - 1)
                    {
                        material.sharedMaterial.SetFloat("_LeftHole", 1);
                    }
                    else
                    {
                        material.sharedMaterial.SetFloat("_RightHole", 1);
                        material.sharedMaterial.SetFloat("_LeftHole", 1);
                    }
                }

                index++;
            }

            //создаем линию между точками.
            if (positions.Count > 1 && first != null && last != null)
            {
                GameObject upgradeLine = null;
                if (lineUpgradePrefab != null)
                    upgradeLine = Instantiate(lineUpgradePrefab) as GameObject;
                else
                    upgradeLine = Utils.LoadAndInstantiateAssetByPath(UPGRADE_LINE_PREFAB);

                // z is pushed by 1 so the line lies behind the points. The line is centered
                // between the outer points and stretched along x by their distance in world units.
                var pos1 = new Vector3(last.transform.position.x, last.transform.position.y, last.transform.position.z + 1);
                var pos2 = new Vector3(first.transform.position.x, first.transform.position.y, first.transform.position.z + 1);
                var pos = pos2 + (pos1 - pos2)/2;
                upgradeLine.transform.parent = transform;
                upgradeLine.transform.position = pos;
                upgradeLine.transform.localScale = new Vector3(pos1.x - pos2.x, upgradeLine.transform.localScale.y, upgradeLine.transform.localScale.z);
            }

            //создаем и инициализируем данными текстовое название результата апгрейдов в данной колонке.
            GameObject upgradeResult = null;
            // UNIQUE rows get no total and no _result entry, so UpdateStats never touches them.
            if (type != UpgradePointTypes.UNIQUE)
            {
                // The total column starts right after the widest row's point area, using the same
                // divisor as the slot width, plus half a row of padding.
                posXline = height/2 - Width/2 + Width*TextPercentage + upgradePointWidth*(maxLength + (maxLength - 1)/2);
                if (upgradeStatsPrefab != null)
                    upgradeResult = Instantiate(upgradeStatsPrefab) as GameObject;
                else
                    upgradeResult = Utils.LoadAndInstantiateAssetByPath(UPGRADE_STATS_TEXT_PREFAB);
                upgradeResult.transform.parent = transform;
                upgradeResult.transform.localPosition = new Vector3(posXline, posYline, 0);
                if (upgradeResult != null)
                {
                    var result = upgradeResult.GetComponent<SpriteText>();
                    // Positive totals get an explicit plus, negative ones keep their own minus,
                    // and zero shows nothing.
                    result.Text = upgradesResult > 0 ? string.Format("+{0}", upgradesResult) :
                        upgradesResult < 0 ? string.Format("{0}", upgradesResult) : string.Empty;

                    var scale = upgradeResult.GetComponent<TextScale>();
                    // The total gets the width left after label and points, less padding: with the
                    // defaults 20*0.4 - 1.25 = 6.75.
                    scale.maxWidth = Width*(1 - TextPercentage - PointsPercentage) - height/2;
                    scale.maxHeight = height;
                    scale.Scale();

                    var resultInfo = new UpgradeStatsResult();
                    resultInfo.Type = type;
                    resultInfo.Text = result;
                    resultInfo.TextScale = scale;
                    _result.Add(resultInfo);
                }
            }

            line++;
        }
    }

    /// <summary>
    /// Обновление данных.
    /// </summary>
    public void UpdateStats()
    {
        // InitStats has not run yet, so there is nothing to refresh.
        if (_screen == null)
            return;

        var passedUpgradesPositions = FindPassedUpgrades();

        var buttons = transform.GetComponentsInChildren<UIButton>();
        foreach (var button in buttons)
        {
            // Only point buttons carry a comma in their "(row,column)" name; other buttons are
            // left alone.
            if (!button.name.Contains(","))
                continue;

            var material = button.transform.FindTransform("Plane").renderer; // вычисляем шейдер.
            if (passedUpgradesPositions.Find(pos => pos == button.name) != null)
                _screen.SetUpgradeButtonState(material, UpgradeScreen.UpgradeButtonStates.PASSED);
            else
                _screen.SetUpgradeButtonState(material, UpgradeScreen.UpgradeButtonStates.PASSIVE);
        }

        //обновляем данные о прокачках.
        if (_result != null)
        {
            foreach (var stat in _result)
            {
                // Entries still holding the default BREAKTHROUGH type, or lacking a text, are
                // skipped.
                if (stat.Type == UpgradePointTypes.BREAKTHROUGH || stat.Text == null)
                    continue;

                // Recomputed the same way as in InitStats, so the totals follow later changes to
                // UpgradedItems.
                var upgradesPoints = _upgrade.UpgradePoints.FindAll(up => up.Type == stat.Type);
                var upgrades = 0f;
                foreach (var point in upgradesPoints)
                {
                    if (_screen.UpgradedItems != null && _screen.UpgradedItems.Find(s => s == point.StringPosition) != null)
                        upgrades += point.UpgradeValue;
                }
                stat.Text.Text = upgrades > 0 ? string.Format("+{0}", upgrades) : upgrades < 0 ? string.Format("{0}", upgrades) : string.Empty;

                // Rescaled because the new text may be longer or shorter than the old one.
                if (stat.TextScale != null)
                    stat.TextScale.Scale();
            }
        }
    }

    /// <summary>
    /// Поиск позиций прокаченных апгрейдов.
    /// </summary>
    /// <returns>Список позиций.</returns>
    private List<string> FindPassedUpgrades()
    {
        var result = new List<string>();

        //перебираем все типы улучшений.
        var line = 0;
        // Uses the same row numbering as InitStats, so the generated names line up with the button
        // names.
        foreach (var type in _upgrade.TypesOfPoints)
        {
            if (type == UpgradePointTypes.BREAKTHROUGH)
                continue;

            var positions = _upgrade.UpgradePoints.FindAll(up => up.Type == type);
            var index = 0;
            foreach (var point in positions)
            {
                // index advances only for upgraded points, so a row with k upgraded points yields
                // "(row,0)" through "(row,k-1)". The first k buttons from the left then show as
                // passed, whichever points were actually chosen.
                if (_screen.UpgradedItems != null && _screen.UpgradedItems.Find(s => s == point.StringPosition) != null)
                {
                    result.Add(string.Format("({0},{1})", line, index));
                    index++;
                }
            }

            line++;
        }

        return result;
    }

    /// <summary>
    /// Links a row's point type to its total text and scaler so UpdateStats can rewrite the text;
    /// Type defaults to BREAKTHROUGH until InitStats sets it.
    /// </summary>
    private class UpgradeStatsResult
    {
        public SpriteText Text;
        public TextScale TextScale;
        public UpgradePointTypes Type = UpgradePointTypes.BREAKTHROUGH;
    }
}
