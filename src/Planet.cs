/*
 * Builds a tiled globe for a mission-select menu. Generate fills a fixed table of 260 corner
 * points and 132 faces (12 with five corners and 120 with six), loads the missions, gives each
 * face a tile type from them, and then spawns one tile object per face. The face index is the
 * shared key: faces[j], tileType[j], planetTiles[j] and a mission's tileID all refer to the same
 * tile. GetMesh and GetPlanetMesh turn the face table into meshes, so both need Generate to have
 * run first. Missions come either from a built-in campaign list, marked done from saved settings,
 * or from an editor XML file that saveEditorMissionData writes back in the same layout.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Threading;
using System.Globalization;

public class Planet
{
    /// <summary>
    /// Set by Generate. It supplies the parent object, the tile prefab and the settings, and its
    /// missionType is what the tile-typing step and saveEditorMissionData check.
    /// </summary>
    public Menu menu;
    /// <summary>
    /// Starts at -1, which is not a valid face index because faces run from 0 to 131.
    /// </summary>
    public int selectedTile = -1;
    /// <summary>
    /// Same -1 start value as selectedTile.
    /// </summary>
    public int hoverTile = -1;

    /// <summary>
    /// The 62 constants from which every coordinate in v is built, stored in ascending order; each
    /// block of twelve vertices draws on just three of them.
    /// </summary>
    public float[] c;
    /// <summary>
    /// Corner points shared by all faces. Faces store indices into this array, and GetPlanetMesh
    /// hands the array to its mesh directly as the vertex list.
    /// </summary>
    public Vector3[] v;
    /// <summary>
    /// One list of v indices per tile, walked in order around the face's outline. Both mesh
    /// builders depend on consecutive entries being neighbouring corners.
    /// </summary>
    public List<List<int>> faces;

    /// <summary>
    /// Scratch buffers. GetMesh refills all four and GetPlanetMesh refills uv, cc and t, so they
    /// only hold data from the most recent call.
    /// </summary>
    public List<Vector3> vv;
    public List<Vector2> uv;
    public List<Color> cc;
    public List<int> t;
    /// <summary>
    /// One PlanetTile per face, in face order, rebuilt on each call to Generate.
    /// </summary>
    public List<PlanetTile> planetTiles;
    /// <summary>
    /// Tile type per face, stored as a plain int so that the editor's raw values 8, 9 and 10 fit
    /// alongside the named TileType members.
    /// </summary>
    public List<int> tileType;
    /// <summary>
    /// Eleven texture coordinates. Each is an odd multiple of 0.125 on both axes, which is the
    /// center of one cell of a 4-by-4 grid, so a vertex given one of them samples the middle of a
    /// single cell.
    /// </summary>
    public List<Vector2> colors;
    /// <summary>
    /// Set from Generate's argument and read by LoadMissions to pick the mission source:
    /// "Campaign", "Editor", or anything else for no missions.
    /// </summary>
    public string missionType;
    /// <summary>
    /// Filled by LoadMissions. For the campaign, a mission's list position equals its missionID.
    /// </summary>
    public List<Mission> missions;

    /// <summary>
    /// Rebuilds the whole globe. missionType must be set before LoadMissions, which reads it, and
    /// missions must be loaded before tile types are chosen. Geometry, faces and tiles are
    /// recreated from scratch on every call, so calling again replaces them rather than adding to
    /// them.
    /// </summary>
    public void Generate(Menu m, string t)
    {
        menu = m;
        missionType = t;
        LoadMissions();

        {
            // Fresh lists mean a repeated call keeps no tiles or types from the previous one.
            // tileType must start empty because the loop below appends exactly one entry per face.
            planetTiles = new List<PlanetTile>();

            colors = new List<Vector2>();
            colors.Add(new Vector2(0.125f, 0.125f));
            colors.Add(new Vector2(0.125f, 0.375f));
            colors.Add(new Vector2(0.125f, 0.625f));
            colors.Add(new Vector2(0.125f, 0.875f));
            colors.Add(new Vector2(0.375f, 0.125f));
            colors.Add(new Vector2(0.375f, 0.375f));
            colors.Add(new Vector2(0.375f, 0.625f));
            colors.Add(new Vector2(0.375f, 0.875f));
            colors.Add(new Vector2(0.625f, 0.125f));
            colors.Add(new Vector2(0.625f, 0.375f));
            colors.Add(new Vector2(0.625f, 0.625f));

            // Fixed sizes: 62 constants and 260 vertices, all filled below by explicit index.
            c = new float[62];
            v = new Vector3[260];
            faces = new List<List<int>>();
            tileType = new List<int>();

            // Runs before any of the new tiles are parented under planetObject.
            Game.DestroyAllChildren(menu.planetObject);

            // Used only through the vertex table below. The order is ascending, and an entry's
            // index says nothing about which axis it ends up on.
            c[0] = 0.02787285f;
            c[1] = 0.04176059f;
            c[2] = 0.048220765f;
            c[3] = 0.04852715f;
            c[4] = 0.093139194f;
            c[5] = 0.096557364f;
            c[6] = 0.1075474f;
            c[7] = 0.115790814f;
            c[8] = 0.119783424f;
            c[9] = 0.1455866f;
            c[10] = 0.14559288f;
            c[11] = 0.19411375f;
            c[12] = 0.22043146f;
            c[13] = 0.2381887f;
            c[14] = 0.23920257f;
            c[15] = 0.2582498f;
            c[16] = 0.26715454f;
            c[17] = 0.2832879f;
            c[18] = 0.29895005f;
            c[19] = 0.32471773f;
            c[20] = 0.33234176f;
            c[21] = 0.33474606f;
            c[22] = 0.3586953f;
            c[23] = 0.3798453f;
            c[24] = 0.4051751f;
            c[25] = 0.40519276f;
            c[26] = 0.41327026f;
            c[27] = 0.43049663f;
            c[28] = 0.43518418f;
            c[29] = 0.44693568f;
            c[30] = 0.50635713f;
            c[31] = 0.5249585f;
            c[32] = 0.53451407f;
            c[33] = 0.55077934f;
            c[34] = 0.56950337f;
            c[35] = 0.5803812f;
            c[36] = 0.5867297f;
            c[37] = 0.5925286f;
            c[38] = 0.6292979f;
            c[39] = 0.64074934f;
            c[40] = 0.6452877f;
            c[41] = 0.6570595f;
            c[42] = 0.67074823f;
            c[43] = 0.71175563f;
            c[44] = 0.71927536f;
            c[45] = 0.7646069f;
            c[46] = 0.7652427f;
            c[47] = 0.77137786f;
            c[48] = 0.79311556f;
            c[49] = 0.80117995f;
            c[50] = 0.8048948f;
            c[51] = 0.82491845f;
            c[52] = 0.8429405f;
            c[53] = 0.84972936f;
            c[54] = 0.8527913f;
            c[55] = 0.8911613f;
            c[56] = 0.91244227f;
            c[57] = 0.9169708f;
            c[58] = 0.9390765f;
            c[59] = 0.93970686f;
            c[60] = 0.96969825f;
            c[61] = 0.97000545f;

            // Vertices come in blocks of twelve built from one triple of constants: four sign
            // variants of (a, b, c), then the same four with coordinates rotated to (c, a, b),
            // then to (b, c, a). For example v[0] = (c5, c0, 1), v[4] = (1, c5, c0) and v[8] =
            // (c0, 1, c5). In this block the four variants differ by flipping two components at a
            // time.
            v[0] = new Vector3(c[5], c[0], 1.0f);
            v[1] = new Vector3(c[5], -c[0], -1.0f);
            v[2] = new Vector3(-c[5], -c[0], 1.0f);
            v[3] = new Vector3(-c[5], c[0], -1.0f);

            v[4] = new Vector3(1.0f, c[5], c[0]);
            v[5] = new Vector3(1.0f, -c[5], -c[0]);
            v[6] = new Vector3(-1.0f, -c[5], c[0]);
            v[7] = new Vector3(-1.0f, c[5], -c[0]);

            v[8] = new Vector3(c[0], 1.0f, c[5]);
            v[9] = new Vector3(c[0], -1.0f, -c[5]);
            v[10] = new Vector3(-c[0], -1.0f, c[5]);
            v[11] = new Vector3(-c[0], 1.0f, -c[5]);

            // This block uses the other sign set, with an odd number of minus signs: (+, -, +),
            // (+, +, -), (-, +, +) and (-, -, -).
            v[12] = new Vector3(c[14], -c[6], c[61]);
            v[13] = new Vector3(c[14], c[6], -c[61]);
            v[14] = new Vector3(-c[14], c[6], c[61]);
            v[15] = new Vector3(-c[14], -c[6], -c[61]);

            v[16] = new Vector3(c[61], -c[14], c[6]);
            v[17] = new Vector3(c[61], c[14], -c[6]);
            v[18] = new Vector3(-c[61], c[14], c[6]);
            v[19] = new Vector3(-c[61], -c[14], -c[6]);

            v[20] = new Vector3(c[6], -c[61], c[14]);
            v[21] = new Vector3(c[6], c[61], -c[14]);
            v[22] = new Vector3(-c[6], c[61], c[14]);
            v[23] = new Vector3(-c[6], -c[61], -c[14]);

            v[24] = new Vector3(c[9], c[12], c[60]);
            v[25] = new Vector3(c[9], -c[12], -c[60]);
            v[26] = new Vector3(-c[9], -c[12], c[60]);
            v[27] = new Vector3(-c[9], c[12], -c[60]);

            v[28] = new Vector3(c[60], c[9], c[12]);
            v[29] = new Vector3(c[60], -c[9], -c[12]);
            v[30] = new Vector3(-c[60], -c[9], c[12]);
            v[31] = new Vector3(-c[60], c[9], -c[12]);

            v[32] = new Vector3(c[12], c[60], c[9]);
            v[33] = new Vector3(c[12], -c[60], -c[9]);
            v[34] = new Vector3(-c[12], -c[60], c[9]);
            v[35] = new Vector3(-c[12], c[60], -c[9]);

            v[36] = new Vector3(c[11], -c[18], c[59]);
            v[37] = new Vector3(c[11], c[18], -c[59]);
            v[38] = new Vector3(-c[11], c[18], c[59]);
            v[39] = new Vector3(-c[11], -c[18], -c[59]);

            v[40] = new Vector3(c[59], -c[11], c[18]);
            v[41] = new Vector3(c[59], c[11], -c[18]);
            v[42] = new Vector3(-c[59], c[11], c[18]);
            v[43] = new Vector3(-c[59], -c[11], -c[18]);

            v[44] = new Vector3(c[18], -c[59], c[11]);
            v[45] = new Vector3(c[18], c[59], -c[11]);
            v[46] = new Vector3(-c[18], c[59], c[11]);
            v[47] = new Vector3(-c[18], -c[59], -c[11]);

            // The one block containing a zero coordinate. Each point lies in a coordinate plane,
            // taking the four sign choices of its two non-zero parts.
            v[48] = new Vector3(0f, c[22], c[58]);
            v[49] = new Vector3(0f, c[22], -c[58]);
            v[50] = new Vector3(0f, -c[22], c[58]);
            v[51] = new Vector3(0f, -c[22], -c[58]);

            v[52] = new Vector3(c[58], 0f, c[22]);
            v[53] = new Vector3(c[58], 0f, -c[22]);
            v[54] = new Vector3(-c[58], 0f, c[22]);
            v[55] = new Vector3(-c[58], 0f, -c[22]);

            v[56] = new Vector3(c[22], c[58], 0f);
            v[57] = new Vector3(c[22], -c[58], 0f);
            v[58] = new Vector3(-c[22], c[58], 0f);
            v[59] = new Vector3(-c[22], -c[58], 0f);

            v[60] = new Vector3(c[24], -c[2], c[57]);
            v[61] = new Vector3(c[24], c[2], -c[57]);
            v[62] = new Vector3(-c[24], c[2], c[57]);
            v[63] = new Vector3(-c[24], -c[2], -c[57]);

            v[64] = new Vector3(c[57], -c[24], c[2]);
            v[65] = new Vector3(c[57], c[24], -c[2]);
            v[66] = new Vector3(-c[57], c[24], c[2]);
            v[67] = new Vector3(-c[57], -c[24], -c[2]);

            v[68] = new Vector3(c[2], -c[57], c[24]);
            v[69] = new Vector3(c[2], c[57], -c[24]);
            v[70] = new Vector3(-c[2], c[57], c[24]);
            v[71] = new Vector3(-c[2], -c[57], -c[24]);

            v[72] = new Vector3(c[20], c[15], c[56]);
            v[73] = new Vector3(c[20], -c[15], -c[56]);
            v[74] = new Vector3(-c[20], -c[15], c[56]);
            v[75] = new Vector3(-c[20], c[15], -c[56]);

            v[76] = new Vector3(c[56], c[20], c[15]);
            v[77] = new Vector3(c[56], -c[20], -c[15]);
            v[78] = new Vector3(-c[56], -c[20], c[15]);
            v[79] = new Vector3(-c[56], c[20], -c[15]);

            v[80] = new Vector3(c[15], c[56], c[20]);
            v[81] = new Vector3(c[15], -c[56], -c[20]);
            v[82] = new Vector3(-c[15], -c[56], c[20]);
            v[83] = new Vector3(-c[15], c[56], -c[20]);

            v[84] = new Vector3(c[29], c[7], c[55]);
            v[85] = new Vector3(c[29], -c[7], -c[55]);
            v[86] = new Vector3(-c[29], -c[7], c[55]);
            v[87] = new Vector3(-c[29], c[7], -c[55]);

            v[88] = new Vector3(c[55], c[29], c[7]);
            v[89] = new Vector3(c[55], -c[29], -c[7]);
            v[90] = new Vector3(-c[55], -c[29], c[7]);
            v[91] = new Vector3(-c[55], c[29], -c[7]);

            v[92] = new Vector3(c[7], c[55], c[29]);
            v[93] = new Vector3(c[7], -c[55], -c[29]);
            v[94] = new Vector3(-c[7], -c[55], c[29]);
            v[95] = new Vector3(-c[7], c[55], -c[29]);

            v[96] = new Vector3(c[21], -c[26], c[54]);
            v[97] = new Vector3(c[21], c[26], -c[54]);
            v[98] = new Vector3(-c[21], c[26], c[54]);
            v[99] = new Vector3(-c[21], -c[26], -c[54]);

            v[100] = new Vector3(c[54], -c[21], c[26]);
            v[101] = new Vector3(c[54], c[21], -c[26]);
            v[102] = new Vector3(-c[54], c[21], c[26]);
            v[103] = new Vector3(-c[54], -c[21], -c[26]);

            v[104] = new Vector3(c[26], -c[54], c[21]);
            v[105] = new Vector3(c[26], c[54], -c[21]);
            v[106] = new Vector3(-c[26], c[54], c[21]);
            v[107] = new Vector3(-c[26], -c[54], -c[21]);

            v[108] = new Vector3(c[3], c[32], c[53]);
            v[109] = new Vector3(c[3], -c[32], -c[53]);
            v[110] = new Vector3(-c[3], -c[32], c[53]);
            v[111] = new Vector3(-c[3], c[32], -c[53]);

            v[112] = new Vector3(c[53], c[3], c[32]);
            v[113] = new Vector3(c[53], -c[3], -c[32]);
            v[114] = new Vector3(-c[53], -c[3], c[32]);
            v[115] = new Vector3(-c[53], c[3], -c[32]);

            v[116] = new Vector3(c[32], c[53], c[3]);
            v[117] = new Vector3(c[32], -c[53], -c[3]);
            v[118] = new Vector3(-c[32], -c[53], c[3]);
            v[119] = new Vector3(-c[32], c[53], -c[3]);

            v[120] = new Vector3(c[31], -c[10], c[52]);
            v[121] = new Vector3(c[31], c[10], -c[52]);
            v[122] = new Vector3(-c[31], c[10], c[52]);
            v[123] = new Vector3(-c[31], -c[10], -c[52]);

            v[124] = new Vector3(c[52], -c[31], c[10]);
            v[125] = new Vector3(c[52], c[31], -c[10]);
            v[126] = new Vector3(-c[52], c[31], c[10]);
            v[127] = new Vector3(-c[52], -c[31], -c[10]);

            v[128] = new Vector3(c[10], -c[52], c[31]);
            v[129] = new Vector3(c[10], c[52], -c[31]);
            v[130] = new Vector3(-c[10], c[52], c[31]);
            v[131] = new Vector3(-c[10], -c[52], -c[31]);

            v[132] = new Vector3(c[23], c[27], c[51]);
            v[133] = new Vector3(c[23], -c[27], -c[51]);
            v[134] = new Vector3(-c[23], -c[27], c[51]);
            v[135] = new Vector3(-c[23], c[27], -c[51]);

            v[136] = new Vector3(c[51], c[23], c[27]);
            v[137] = new Vector3(c[51], -c[23], -c[27]);
            v[138] = new Vector3(-c[51], -c[23], c[27]);
            v[139] = new Vector3(-c[51], c[23], -c[27]);

            v[140] = new Vector3(c[27], c[51], c[23]);
            v[141] = new Vector3(c[27], -c[51], -c[23]);
            v[142] = new Vector3(-c[27], -c[51], c[23]);
            v[143] = new Vector3(-c[27], c[51], -c[23]);

            v[144] = new Vector3(c[30], -c[19], c[50]);
            v[145] = new Vector3(c[30], c[19], -c[50]);
            v[146] = new Vector3(-c[30], c[19], c[50]);
            v[147] = new Vector3(-c[30], -c[19], -c[50]);

            v[148] = new Vector3(c[50], -c[30], c[19]);
            v[149] = new Vector3(c[50], c[30], -c[19]);
            v[150] = new Vector3(-c[50], c[30], c[19]);
            v[151] = new Vector3(-c[50], -c[30], -c[19]);

            v[152] = new Vector3(c[19], -c[50], c[30]);
            v[153] = new Vector3(c[19], c[50], -c[30]);
            v[154] = new Vector3(-c[19], c[50], c[30]);
            v[155] = new Vector3(-c[19], -c[50], -c[30]);

            v[156] = new Vector3(c[37], c[8], c[49]);
            v[157] = new Vector3(c[37], -c[8], -c[49]);
            v[158] = new Vector3(-c[37], -c[8], c[49]);
            v[159] = new Vector3(-c[37], c[8], -c[49]);

            v[160] = new Vector3(c[49], c[37], c[8]);
            v[161] = new Vector3(c[49], -c[37], -c[8]);
            v[162] = new Vector3(-c[49], -c[37], c[8]);
            v[163] = new Vector3(-c[49], c[37], -c[8]);

            v[164] = new Vector3(c[8], c[49], c[37]);
            v[165] = new Vector3(c[8], -c[49], -c[37]);
            v[166] = new Vector3(-c[8], -c[49], c[37]);
            v[167] = new Vector3(-c[8], c[49], -c[37]);

            v[168] = new Vector3(c[13], c[34], c[48]);
            v[169] = new Vector3(c[13], -c[34], -c[48]);
            v[170] = new Vector3(-c[13], -c[34], c[48]);
            v[171] = new Vector3(-c[13], c[34], -c[48]);

            v[172] = new Vector3(c[48], c[13], c[34]);
            v[173] = new Vector3(c[48], -c[13], -c[34]);
            v[174] = new Vector3(-c[48], -c[13], c[34]);
            v[175] = new Vector3(-c[48], c[13], -c[34]);

            v[176] = new Vector3(c[34], c[48], c[13]);
            v[177] = new Vector3(c[34], -c[48], -c[13]);
            v[178] = new Vector3(-c[34], -c[48], c[13]);
            v[179] = new Vector3(-c[34], c[48], -c[13]);

            v[180] = new Vector3(c[39], -c[1], c[47]);
            v[181] = new Vector3(c[39], c[1], -c[47]);
            v[182] = new Vector3(-c[39], c[1], c[47]);
            v[183] = new Vector3(-c[39], -c[1], -c[47]);

            v[184] = new Vector3(c[47], -c[39], c[1]);
            v[185] = new Vector3(c[47], c[39], -c[1]);
            v[186] = new Vector3(-c[47], c[39], c[1]);
            v[187] = new Vector3(-c[47], -c[39], -c[1]);

            v[188] = new Vector3(c[1], -c[47], c[39]);
            v[189] = new Vector3(c[1], c[47], -c[39]);
            v[190] = new Vector3(-c[1], c[47], c[39]);
            v[191] = new Vector3(-c[1], -c[47], -c[39]);

            v[192] = new Vector3(c[17], -c[36], c[46]);
            v[193] = new Vector3(c[17], c[36], -c[46]);
            v[194] = new Vector3(-c[17], c[36], c[46]);
            v[195] = new Vector3(-c[17], -c[36], -c[46]);

            v[196] = new Vector3(c[46], -c[17], c[36]);
            v[197] = new Vector3(c[46], c[17], -c[36]);
            v[198] = new Vector3(-c[46], c[17], c[36]);
            v[199] = new Vector3(-c[46], -c[17], -c[36]);

            v[200] = new Vector3(c[36], -c[46], c[17]);
            v[201] = new Vector3(c[36], c[46], -c[17]);
            v[202] = new Vector3(-c[36], c[46], c[17]);
            v[203] = new Vector3(-c[36], -c[46], -c[17]);

            v[204] = new Vector3(c[4], -c[40], c[45]);
            v[205] = new Vector3(c[4], c[40], -c[45]);
            v[206] = new Vector3(-c[4], c[40], c[45]);
            v[207] = new Vector3(-c[4], -c[40], -c[45]);

            v[208] = new Vector3(c[45], -c[4], c[40]);
            v[209] = new Vector3(c[45], c[4], -c[40]);
            v[210] = new Vector3(-c[45], c[4], c[40]);
            v[211] = new Vector3(-c[45], -c[4], -c[40]);

            v[212] = new Vector3(c[40], -c[45], c[4]);
            v[213] = new Vector3(c[40], c[45], -c[4]);
            v[214] = new Vector3(-c[40], c[45], c[4]);
            v[215] = new Vector3(-c[40], -c[45], -c[4]);

            v[216] = new Vector3(c[33], c[28], c[44]);
            v[217] = new Vector3(c[33], -c[28], -c[44]);
            v[218] = new Vector3(-c[33], -c[28], c[44]);
            v[219] = new Vector3(-c[33], c[28], -c[44]);

            v[220] = new Vector3(c[44], c[33], c[28]);
            v[221] = new Vector3(c[44], -c[33], -c[28]);
            v[222] = new Vector3(-c[44], -c[33], c[28]);
            v[223] = new Vector3(-c[44], c[33], -c[28]);

            v[224] = new Vector3(c[28], c[44], c[33]);
            v[225] = new Vector3(c[28], -c[44], -c[33]);
            v[226] = new Vector3(-c[28], -c[44], c[33]);
            v[227] = new Vector3(-c[28], c[44], -c[33]);

            v[228] = new Vector3(c[41], c[16], c[43]);
            v[229] = new Vector3(c[41], -c[16], -c[43]);
            v[230] = new Vector3(-c[41], -c[16], c[43]);
            v[231] = new Vector3(-c[41], c[16], -c[43]);

            v[232] = new Vector3(c[43], c[41], c[16]);
            v[233] = new Vector3(c[43], -c[41], -c[16]);
            v[234] = new Vector3(-c[43], -c[41], c[16]);
            v[235] = new Vector3(-c[43], c[41], -c[16]);

            v[236] = new Vector3(c[16], c[43], c[41]);
            v[237] = new Vector3(c[16], -c[43], -c[41]);
            v[238] = new Vector3(-c[16], -c[43], c[41]);
            v[239] = new Vector3(-c[16], c[43], -c[41]);

            v[240] = new Vector3(c[38], -c[25], c[42]);
            v[241] = new Vector3(c[38], c[25], -c[42]);
            v[242] = new Vector3(-c[38], c[25], c[42]);
            v[243] = new Vector3(-c[38], -c[25], -c[42]);

            v[244] = new Vector3(c[42], -c[38], c[25]);
            v[245] = new Vector3(c[42], c[38], -c[25]);
            v[246] = new Vector3(-c[42], c[38], c[25]);
            v[247] = new Vector3(-c[42], -c[38], -c[25]);

            v[248] = new Vector3(c[25], -c[42], c[38]);
            v[249] = new Vector3(c[25], c[42], -c[38]);
            v[250] = new Vector3(-c[25], c[42], c[38]);
            v[251] = new Vector3(-c[25], -c[42], -c[38]);

            // The last eight vertices are every sign combination of one value repeated on all
            // three axes. That brings the total to 21 blocks of twelve plus eight, 260 in all.
            v[252] = new Vector3(c[35], c[35], c[35]);
            v[253] = new Vector3(c[35], c[35], -c[35]);
            v[254] = new Vector3(c[35], -c[35], c[35]);
            v[255] = new Vector3(c[35], -c[35], -c[35]);
            v[256] = new Vector3(-c[35], c[35], c[35]);
            v[257] = new Vector3(-c[35], c[35], -c[35]);
            v[258] = new Vector3(-c[35], -c[35], c[35]);
            v[259] = new Vector3(-c[35], -c[35], -c[35]);

            // The first twelve faces have five corners and every later face has six, giving 132
            // faces and so 132 tiles. A face's position in this list is its tile index everywhere
            // else.
            faces.Add(new List<int> { 60, 120, 180, 156, 84 });
            faces.Add(new List<int> { 61, 121, 181, 157, 85 });
            faces.Add(new List<int> { 62, 122, 182, 158, 86 });
            faces.Add(new List<int> { 63, 123, 183, 159, 87 });
            faces.Add(new List<int> { 64, 124, 184, 161, 89 });
            faces.Add(new List<int> { 65, 125, 185, 160, 88 });
            faces.Add(new List<int> { 66, 126, 186, 163, 91 });
            faces.Add(new List<int> { 67, 127, 187, 162, 90 });
            faces.Add(new List<int> { 68, 128, 188, 166, 94 });
            faces.Add(new List<int> { 69, 129, 189, 167, 95 });
            faces.Add(new List<int> { 70, 130, 190, 164, 92 });
            faces.Add(new List<int> { 71, 131, 191, 165, 93 });

            // The six-corner faces start here, 120 of them, indices 12 to 131.
            faces.Add(new List<int> { 72, 24, 0, 12, 60, 84 });
            faces.Add(new List<int> { 73, 25, 1, 13, 61, 85 });
            faces.Add(new List<int> { 74, 26, 2, 14, 62, 86 });
            faces.Add(new List<int> { 75, 27, 3, 15, 63, 87 });
            faces.Add(new List<int> { 76, 28, 4, 17, 65, 88 });
            faces.Add(new List<int> { 77, 29, 5, 16, 64, 89 });
            faces.Add(new List<int> { 78, 30, 6, 19, 67, 90 });
            faces.Add(new List<int> { 79, 31, 7, 18, 66, 91 });
            faces.Add(new List<int> { 80, 32, 8, 22, 70, 92 });
            faces.Add(new List<int> { 81, 33, 9, 23, 71, 93 });
            faces.Add(new List<int> { 82, 34, 10, 20, 68, 94 });
            faces.Add(new List<int> { 83, 35, 11, 21, 69, 95 });
            faces.Add(new List<int> { 84, 156, 228, 216, 132, 72 });
            faces.Add(new List<int> { 85, 157, 229, 217, 133, 73 });
            faces.Add(new List<int> { 86, 158, 230, 218, 134, 74 });
            faces.Add(new List<int> { 87, 159, 231, 219, 135, 75 });
            faces.Add(new List<int> { 88, 160, 232, 220, 136, 76 });
            faces.Add(new List<int> { 89, 161, 233, 221, 137, 77 });
            faces.Add(new List<int> { 90, 162, 234, 222, 138, 78 });
            faces.Add(new List<int> { 91, 163, 235, 223, 139, 79 });
            faces.Add(new List<int> { 92, 164, 236, 224, 140, 80 });
            faces.Add(new List<int> { 93, 165, 237, 225, 141, 81 });
            faces.Add(new List<int> { 94, 166, 238, 226, 142, 82 });
            faces.Add(new List<int> { 95, 167, 239, 227, 143, 83 });
            faces.Add(new List<int> { 96, 144, 120, 60, 12, 36 });
            faces.Add(new List<int> { 97, 145, 121, 61, 13, 37 });
            faces.Add(new List<int> { 98, 146, 122, 62, 14, 38 });
            faces.Add(new List<int> { 99, 147, 123, 63, 15, 39 });
            faces.Add(new List<int> { 100, 148, 124, 64, 16, 40 });
            faces.Add(new List<int> { 101, 149, 125, 65, 17, 41 });
            faces.Add(new List<int> { 102, 150, 126, 66, 18, 42 });
            faces.Add(new List<int> { 103, 151, 127, 67, 19, 43 });
            faces.Add(new List<int> { 104, 152, 128, 68, 20, 44 });
            faces.Add(new List<int> { 105, 153, 129, 69, 21, 45 });
            faces.Add(new List<int> { 106, 154, 130, 70, 22, 46 });
            faces.Add(new List<int> { 107, 155, 131, 71, 23, 47 });
            faces.Add(new List<int> { 108, 168, 236, 164, 190, 206 });
            faces.Add(new List<int> { 109, 169, 237, 165, 191, 207 });
            faces.Add(new List<int> { 110, 170, 238, 166, 188, 204 });
            faces.Add(new List<int> { 111, 171, 239, 167, 189, 205 });
            faces.Add(new List<int> { 112, 172, 228, 156, 180, 208 });
            faces.Add(new List<int> { 113, 173, 229, 157, 181, 209 });
            faces.Add(new List<int> { 114, 174, 230, 158, 182, 210 });
            faces.Add(new List<int> { 115, 175, 231, 159, 183, 211 });
            faces.Add(new List<int> { 116, 176, 232, 160, 185, 213 });
            faces.Add(new List<int> { 117, 177, 233, 161, 184, 212 });
            faces.Add(new List<int> { 118, 178, 234, 162, 187, 215 });
            faces.Add(new List<int> { 119, 179, 235, 163, 186, 214 });
            faces.Add(new List<int> { 120, 144, 240, 196, 208, 180 });
            faces.Add(new List<int> { 121, 145, 241, 197, 209, 181 });
            faces.Add(new List<int> { 122, 146, 242, 198, 210, 182 });
            faces.Add(new List<int> { 123, 147, 243, 199, 211, 183 });
            faces.Add(new List<int> { 124, 148, 244, 200, 212, 184 });
            faces.Add(new List<int> { 125, 149, 245, 201, 213, 185 });
            faces.Add(new List<int> { 126, 150, 246, 202, 214, 186 });
            faces.Add(new List<int> { 127, 151, 247, 203, 215, 187 });
            faces.Add(new List<int> { 128, 152, 248, 192, 204, 188 });
            faces.Add(new List<int> { 129, 153, 249, 193, 205, 189 });
            faces.Add(new List<int> { 130, 154, 250, 194, 206, 190 });
            faces.Add(new List<int> { 131, 155, 251, 195, 207, 191 });
            // Each face from here to the next group starts at one of the zero-coordinate vertices
            // v[48] to v[59], with three faces per vertex.
            faces.Add(new List<int> { 48, 24, 72, 132, 168, 108 });
            faces.Add(new List<int> { 48, 108, 206, 194, 98, 38 });
            faces.Add(new List<int> { 48, 38, 14, 2, 0, 24 });
            faces.Add(new List<int> { 49, 27, 75, 135, 171, 111 });
            faces.Add(new List<int> { 49, 111, 205, 193, 97, 37 });
            faces.Add(new List<int> { 49, 37, 13, 1, 3, 27 });
            faces.Add(new List<int> { 50, 26, 74, 134, 170, 110 });
            faces.Add(new List<int> { 50, 110, 204, 192, 96, 36 });
            faces.Add(new List<int> { 50, 36, 12, 0, 2, 26 });
            faces.Add(new List<int> { 51, 25, 73, 133, 169, 109 });
            faces.Add(new List<int> { 51, 109, 207, 195, 99, 39 });
            faces.Add(new List<int> { 51, 39, 15, 3, 1, 25 });
            faces.Add(new List<int> { 52, 28, 76, 136, 172, 112 });
            faces.Add(new List<int> { 52, 112, 208, 196, 100, 40 });
            faces.Add(new List<int> { 52, 40, 16, 5, 4, 28 });
            faces.Add(new List<int> { 53, 29, 77, 137, 173, 113 });
            faces.Add(new List<int> { 53, 113, 209, 197, 101, 41 });
            faces.Add(new List<int> { 53, 41, 17, 4, 5, 29 });
            faces.Add(new List<int> { 54, 30, 78, 138, 174, 114 });
            faces.Add(new List<int> { 54, 114, 210, 198, 102, 42 });
            faces.Add(new List<int> { 54, 42, 18, 7, 6, 30 });
            faces.Add(new List<int> { 55, 31, 79, 139, 175, 115 });
            faces.Add(new List<int> { 55, 115, 211, 199, 103, 43 });
            faces.Add(new List<int> { 55, 43, 19, 6, 7, 31 });
            faces.Add(new List<int> { 56, 32, 80, 140, 176, 116 });
            faces.Add(new List<int> { 56, 116, 213, 201, 105, 45 });
            faces.Add(new List<int> { 56, 45, 21, 11, 8, 32 });
            faces.Add(new List<int> { 57, 33, 81, 141, 177, 117 });
            faces.Add(new List<int> { 57, 117, 212, 200, 104, 44 });
            faces.Add(new List<int> { 57, 44, 20, 10, 9, 33 });
            faces.Add(new List<int> { 58, 35, 83, 143, 179, 119 });
            faces.Add(new List<int> { 58, 119, 214, 202, 106, 46 });
            faces.Add(new List<int> { 58, 46, 22, 8, 11, 35 });
            faces.Add(new List<int> { 59, 34, 82, 142, 178, 118 });
            faces.Add(new List<int> { 59, 118, 215, 203, 107, 47 });
            faces.Add(new List<int> { 59, 47, 23, 9, 10, 34 });
            // Each of these last 24 faces starts at one of the equal-coordinate vertices v[252] to
            // v[259], with three faces per vertex.
            faces.Add(new List<int> { 252, 216, 228, 172, 136, 220 });
            faces.Add(new List<int> { 252, 220, 232, 176, 140, 224 });
            faces.Add(new List<int> { 252, 224, 236, 168, 132, 216 });
            faces.Add(new List<int> { 253, 241, 145, 97, 193, 249 });
            faces.Add(new List<int> { 253, 249, 153, 105, 201, 245 });
            faces.Add(new List<int> { 253, 245, 149, 101, 197, 241 });
            faces.Add(new List<int> { 254, 240, 144, 96, 192, 248 });
            faces.Add(new List<int> { 254, 248, 152, 104, 200, 244 });
            faces.Add(new List<int> { 254, 244, 148, 100, 196, 240 });
            faces.Add(new List<int> { 255, 217, 229, 173, 137, 221 });
            faces.Add(new List<int> { 255, 221, 233, 177, 141, 225 });
            faces.Add(new List<int> { 255, 225, 237, 169, 133, 217 });
            faces.Add(new List<int> { 256, 242, 146, 98, 194, 250 });
            faces.Add(new List<int> { 256, 250, 154, 106, 202, 246 });
            faces.Add(new List<int> { 256, 246, 150, 102, 198, 242 });
            faces.Add(new List<int> { 257, 219, 231, 175, 139, 223 });
            faces.Add(new List<int> { 257, 223, 235, 179, 143, 227 });
            faces.Add(new List<int> { 257, 227, 239, 171, 135, 219 });
            faces.Add(new List<int> { 258, 218, 230, 174, 138, 222 });
            faces.Add(new List<int> { 258, 222, 234, 178, 142, 226 });
            faces.Add(new List<int> { 258, 226, 238, 170, 134, 218 });
            faces.Add(new List<int> { 259, 243, 147, 99, 195, 251 });
            faces.Add(new List<int> { 259, 251, 155, 107, 203, 247 });
            faces.Add(new List<int> { 259, 247, 151, 103, 199, 243 });

            // Every face starts as Void. Only faces that have a mission are overwritten below.
            foreach (List<int> face in faces)
            {
                tileType.Add((int)TileType.Void);
            }

            // Tile types come only from missions. A mission's tileID must be a face index from 0
            // to 131, or the indexer throws. If two missions name the same tile, the later one in
            // the list decides its type.
            foreach (Mission mission in missions)
            {
                // Reads menu.missionType rather than the missionType field set from Generate's
                // argument.
                if (menu.missionType == "Campaign")
                {
                    // Checks run in this order. A completed mission shows as Debris whatever its
                    // ID. Otherwise the mission with ID 0 is Special and available. Every other
                    // unfinished mission becomes Land, with its available flag left as it was.
                    // Example: in a new campaign with nothing completed, mission 0's tile is
                    // Special, the other mission tiles are Land, and all remaining faces stay
                    // Void.
                    if (mission.completed == true)
                    {
                        tileType[mission.tileID] = (int)TileType.Debris;
                        mission.available = true;
                    }
                    else if (mission.missionID == 0)
                    {
                        tileType[mission.tileID] = (int)TileType.Special;
                        mission.available = true;
                    }
                    else
                    {
                        tileType[mission.tileID] = (int)TileType.Land;
                    }
                }
                else if (menu.missionType == "Editor")
                {
                    // Editor missions get raw values 10, 9 and 8 instead of named members, and
                    // completed takes priority over finalized.
                    if (mission.completed == true)
                    {
                        tileType[mission.tileID] = 10;
                    }
                    else if (mission.finalized == true)
                    {
                        tileType[mission.tileID] = 9;
                    }
                    else
                    {
                        tileType[mission.tileID] = 8;
                    }
                }
            }

            // Counts faces in the same order as tileType, so each spawned tile receives its own
            // face index and matching type.
            int j = 0;

            foreach (List<int> face in faces)
            {
                // Each tile is a prefab instance placed at the origin with no rotation, as a child
                // of planetObject.
                GameObject o = GameObject.Instantiate(menu.prefabPlanetTile, Vector3.zero, Quaternion.Euler(0, 0, 0), menu.planetObject.transform);
                // Setup runs before the tile is added to planetTiles, so during Setup the list
                // does not yet contain this tile.
                o.GetComponent<PlanetTile>().Setup(menu, this, j, tileType[j]);
                o.name = "Tile " + j;
                planetTiles.Add(o.GetComponent<PlanetTile>());
                j += 1;
            }
        }
    }

    /// <summary>
    /// Builds a stand-alone mesh for one face, given as a list of v indices: a thin border band in
    /// color2 around an inner area in color1. edge is how far each inset corner sits from the
    /// center, as a fraction of that corner's distance. Only lists with five or six entries produce
    /// geometry; any other count yields a mesh with no vertices.
    /// </summary>
    public Mesh GetMesh(List<int> list, Vector2 color1, Vector2 color2, float edge = 0.95f)
    {
        // Recreated on every call, so a mesh never carries vertices left over from a previous
        // face.
        vv = new List<Vector3>();
        uv = new List<Vector2>();
        cc = new List<Color>();
        t = new List<int>();

        // vv was just recreated, so count is 0 and every count + k below is simply index k.
        int count = vv.Count;
        if (list.Count == 5)
        {
            // Vertex 0 is the plain average of the five corners, the point the interior fan is
            // built around.
            vv.Add((v[list[0]] + v[list[1]] + v[list[2]] + v[list[3]] + v[list[4]]) / 5);

            // Vertices 1 to 5 are the outer corners, 6 to 10 an inset ring, and 11 to 15 a second,
            // identical inset ring. The copy is needed because a vertex carries a single UV. The
            // first ring takes color2 to finish the border band, and the second takes color1 to
            // start the interior, so the color changes sharply instead of blending across the
            // triangles.
            foreach (var i in list)
            {
                vv.Add(v[i]);
            }
            foreach (var i in list)
            {
                // Moves a corner toward the center. With center (0, 0, 1), corner (1, 0, 1) and
                // edge 0.95, the result is (0.95, 0, 1), 5% of the way in.
                vv.Add(vv[count] + (v[i] - vv[count]) * edge);
            }
            foreach (var i in list)
            {
                vv.Add(vv[count] + (v[i] - vv[count]) * edge);
            }

            // Border band: two triangles per side join outer corners k and k+1 to inset corners
            // k+5 and k+6. The last side wraps from corner 5 back to corner 1, using inset 10 and
            // 6.
            t.Add(count + 1);
            t.Add(count + 2);
            t.Add(count + 7);
            t.Add(count + 1);
            t.Add(count + 7);
            t.Add(count + 6);

            t.Add(count + 2);
            t.Add(count + 3);
            t.Add(count + 8);
            t.Add(count + 2);
            t.Add(count + 8);
            t.Add(count + 7);

            t.Add(count + 3);
            t.Add(count + 4);
            t.Add(count + 8);
            t.Add(count + 4);
            t.Add(count + 9);
            t.Add(count + 8);

            t.Add(count + 4);
            t.Add(count + 5);
            t.Add(count + 10);
            t.Add(count + 4);
            t.Add(count + 10);
            t.Add(count + 9);

            t.Add(count + 5);
            t.Add(count + 1);
            t.Add(count + 6);
            t.Add(count + 5);
            t.Add(count + 6);
            t.Add(count + 10);

            // Interior: a five-triangle fan from the center over the second ring, 11 to 15 and
            // back to 11.
            t.Add(count + 0);
            t.Add(count + 11);
            t.Add(count + 12);
            t.Add(count + 0);
            t.Add(count + 12);
            t.Add(count + 13);
            t.Add(count + 0);
            t.Add(count + 13);
            t.Add(count + 14);
            t.Add(count + 0);
            t.Add(count + 14);
            t.Add(count + 15);
            t.Add(count + 0);
            t.Add(count + 15);
            t.Add(count + 11);

            // One UV and one color per vertex, in the same order as vv: the center gets color1,
            // the ten border vertices color2, and the five interior-ring vertices color1. That
            // makes 16 entries to match the 16 positions.
            uv.Add(color1);
            cc.Add(Color.white);
            for (int i = 0; i < 10; i++)
            {
                uv.Add(color2);
                cc.Add(Color.white);
            }
            for (int i = 0; i < 5; i++)
            {
                uv.Add(color1);
                cc.Add(Color.white);
            }
        }
        // Same layout for a hexagon: center 0, outer corners 1 to 6, border ring 7 to 12, interior
        // ring 13 to 18, 19 vertices in total.
        if (list.Count == 6)
        {
            vv.Add((v[list[0]] + v[list[1]] + v[list[2]] + v[list[3]] + v[list[4]] + v[list[5]]) / 6);

            foreach (var i in list)
            {
                vv.Add(v[i]);
            }
            foreach (var i in list)
            {
                vv.Add(vv[count] + (v[i] - vv[count]) * edge);
            }
            foreach (var i in list)
            {
                vv.Add(vv[count] + (v[i] - vv[count]) * edge);
            }

            // Twelve border triangles, two per side. The sixth side wraps from corner 6 back to
            // corner 1 through inset vertices 12 and 7.
            t.Add(count + 1);
            t.Add(count + 2);
            t.Add(count + 8);
            t.Add(count + 1);
            t.Add(count + 8);
            t.Add(count + 7);

            t.Add(count + 2);
            t.Add(count + 3);
            t.Add(count + 8);
            t.Add(count + 3);
            t.Add(count + 9);
            t.Add(count + 8);

            t.Add(count + 3);
            t.Add(count + 4);
            t.Add(count + 9);
            t.Add(count + 4);
            t.Add(count + 10);
            t.Add(count + 9);

            t.Add(count + 4);
            t.Add(count + 5);
            t.Add(count + 10);
            t.Add(count + 5);
            t.Add(count + 11);
            t.Add(count + 10);

            t.Add(count + 5);
            t.Add(count + 6);
            t.Add(count + 12);
            t.Add(count + 5);
            t.Add(count + 12);
            t.Add(count + 11);

            t.Add(count + 6);
            t.Add(count + 1);
            t.Add(count + 7);
            t.Add(count + 6);
            t.Add(count + 7);
            t.Add(count + 12);

            // Six-triangle fan from the center over vertices 13 to 18, closing back on 13.
            t.Add(count + 0);
            t.Add(count + 13);
            t.Add(count + 14);
            t.Add(count + 0);
            t.Add(count + 14);
            t.Add(count + 15);
            t.Add(count + 0);
            t.Add(count + 15);
            t.Add(count + 16);
            t.Add(count + 0);
            t.Add(count + 16);
            t.Add(count + 17);
            t.Add(count + 0);
            t.Add(count + 17);
            t.Add(count + 18);
            t.Add(count + 0);
            t.Add(count + 18);
            t.Add(count + 13);

            // 1 + 12 + 6 = 19 UVs and colors; Unity requires these arrays to be exactly as long as
            // the vertex array.
            uv.Add(color1);
            cc.Add(Color.white);
            for (int i = 0; i < 12; i++)
            {
                uv.Add(color2);
                cc.Add(Color.white);
            }
            for (int i = 0; i < 6; i++)
            {
                uv.Add(color1);
                cc.Add(Color.white);
            }
        }

        // Vertices are assigned before triangles in this initializer, which Unity needs so that
        // the triangle indices refer to existing vertices. The normals are the positions
        // themselves, each pointing straight out from the origin.
        Mesh mesh = new Mesh
        {
            vertices = vv.ToArray(),
            uv = uv.ToArray(),
            colors = cc.ToArray(),
            triangles = t.ToArray(),
            normals = vv.ToArray()
        };

        return mesh;
    }

    /// <summary>
    /// Builds one mesh for the whole globe from the shared v array, so Generate must have filled v
    /// and faces first. Each face becomes a fan from its first corner: three triangles for five
    /// corners and four for six, 12 × 3 + 120 × 4 = 516 triangles in all. vv is not touched.
    /// </summary>
    public Mesh GetPlanetMesh()
    {
        // Only these three scratch buffers are reset; the vertex data is v itself.
        uv = new List<Vector2>();
        cc = new List<Color>();
        t = new List<int>();

        foreach (List<int> list in faces)
        {
            if (list.Count == 5)
            {
                t.Add(list[0]);
                t.Add(list[1]);
                t.Add(list[2]);

                t.Add(list[0]);
                t.Add(list[2]);
                t.Add(list[3]);

                t.Add(list[0]);
                t.Add(list[3]);
                t.Add(list[4]);
            }
            if (list.Count == 6)
            {
                t.Add(list[0]);
                t.Add(list[1]);
                t.Add(list[2]);

                t.Add(list[0]);
                t.Add(list[2]);
                t.Add(list[3]);

                t.Add(list[0]);
                t.Add(list[3]);
                t.Add(list[4]);

                t.Add(list[0]);
                t.Add(list[4]);
                t.Add(list[5]);
            }
        }

        // Gives each of the 260 entries in v a (0, 0) UV and a black color, so the attribute
        // arrays match the vertex count exactly.
        foreach (Vector3 vertex in v)
        {
            uv.Add(new Vector2(0, 0));
            cc.Add(Color.black);
        }

        // No normals are assigned here, unlike in GetMesh.
        Mesh mesh = new Mesh
        {
            vertices = v,
            uv = uv.ToArray(),
            colors = cc.ToArray(),
            triangles = t.ToArray()
        };

        return mesh;
    }

    /// <summary>
    /// Fills missions according to missionType, which Generate sets first. Campaign uses the
    /// built-in list with completion read from settings. Editor parses the editor file, or leaves
    /// the list empty if that file does not exist. Any other value gives an empty list, so every
    /// tile stays Void.
    /// </summary>
    public void LoadMissions()
    {
        if (missionType == "Campaign")
        {
            missions = GetCampaignMissions();

            // Entry i of campaignCompletedDifficulty belongs to the mission at list position i,
            // which is missionID i. A mission counts as completed when its recorded difficulty is
            // at least the current campaignDifficulty. For example, recorded 2 with current 1
            // marks it done, while recorded 1 with current 2 does not.
            for (int i = 0; i < menu.settings.campaignCompletedDifficulty.Count; i++)
                if (menu.settings.campaignCompletedDifficulty[i] >= menu.settings.campaignDifficulty)
                    missions[i].completed = true;
        }
        else if (missionType == "Editor")
        {
            // Created before the file check, so the early return below still leaves an empty,
            // usable list.
            missions = new List<Mission>();

            // Both cultures are set on the current thread and stay set after this method returns,
            // so culture-sensitive number and text conversion on this thread follows en-US from
            // here on.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

            XmlDocument xml = new XmlDocument();
            // A missing file is not an error; the method simply returns with no missions.
            if (File.Exists(FileManager.GetFileEditor()) == false)
                return;
            xml.Load(FileManager.GetFileEditor());

            // Matches the Data, Missions, Mission nesting that saveEditorMissionData writes.
            XmlNodeList nodes = xml.SelectNodes("Data/Missions/Mission");

            foreach (XmlNode node in nodes)
            {
                // The third argument of each MapLoader call is passed as a default: -1 for
                // missionID and tileID, empty text for name and description, and false for both
                // flags.
                missions.Add(new Mission(MapLoader.GetInt(node, "missionID", -1), MapLoader.GetString(node, "name", string.Empty), MapLoader.GetInt(node, "tileID", -1), MapLoader.GetBool(node, "completed", false), MapLoader.GetBool(node, "finalized", false), MapLoader.GetString(node, "description", string.Empty)));
            }
        }
        else
        {
            missions = new List<Mission>();
        }
    }

    /// <summary>
    /// Writes the current missions back to the editor file that LoadMissions reads, replacing the
    /// file's previous content. Does nothing outside editor mode.
    /// </summary>
    public void saveEditorMissionData()
    {
        if (menu.missionType != "Editor")
            return;

        // An empty prefix and namespace give elements no namespace, so the unprefixed XPath in
        // LoadMissions finds them.
        string ns = string.Empty;

        // Same thread-wide culture switch as in LoadMissions, so numbers are written in the form
        // they are read back in.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
        XmlDocument doc = new XmlDocument();
        XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
        // A fresh document has no root yet, so root is null. InsertBefore with a null reference
        // appends the declaration, which makes it the first node once Data is added after it.
        XmlElement root = doc.DocumentElement;
        doc.InsertBefore(dec, root);
        XmlElement element = doc.CreateElement(ns, "Data", ns);
        doc.AppendChild(element);

        XmlElement missionsElement = doc.CreateElement(ns, "Missions", ns);
        element.AppendChild(missionsElement);

        foreach (Mission mission in missions)
        {
            // The one-argument CreateElement likewise gives no namespace, matching the elements
            // above.
            XmlElement missionElement = doc.CreateElement("Mission");
            // Attribute names must stay identical to the ones LoadMissions reads. bool.ToString
            // writes the flags as "True" or "False".
            missionElement.SetAttribute("missionID", mission.missionID.ToString());
            missionElement.SetAttribute("name", mission.name);
            missionElement.SetAttribute("tileID", mission.tileID.ToString());
            missionElement.SetAttribute("completed", mission.completed.ToString());
            missionElement.SetAttribute("finalized", mission.finalized.ToString());
            missionElement.SetAttribute("description", mission.description);
            missionsElement.AppendChild(missionElement);
        }

        // Saves to the same path LoadMissions checks and loads.
        doc.Save(FileManager.GetFileEditor());
    }

    /// <summary>
    /// Returns a new list of 26 campaign missions on each call, so flags set on them by
    /// LoadMissions never carry over into a later call. IDs run from 0 to 25 in list order, which
    /// the index-based completion loop in LoadMissions relies on.
    /// </summary>
    public static List<Mission> GetCampaignMissions()
    {
        List<Mission> missions = new List<Mission>();
        // Campaign entries use a different Mission constructor from the editor path: ID, name, a
        // short label matching the name's suffix, an integer, story text, and a list of short
        // strings.
        missions.Add(new Mission(0, "Mission 1", "1", 12, "In the year 2216 an AI equipped vessel was created and embarked on a journey to a potentially habitable planet. Its primary objective was to terraform and pre-establish a settlement for humans on the 4th planet in the Vega star system, over 25 light years from Earth.\n\nThe ship took 41 years to arrive at Vega 4.Upon reaching the planet the AI determined that it could be terraformed and a signal was transmitted back to Earth to send a colony ship to arrive 200 years later.\n\nFollowing the terraforming activity, the AI’s directives were overwritten and it began to develop weapons technology.It spread over the entire planet in an effort to prevent humanity from inhabiting the planet.Terminals were constructed to control the weapons and defenses, and to store resources and power.\n\nUnknowingly to the AI, another AI subroutine activated in one of the terminals.Completely independent from the central, corrupted AI, this new entity had a new objective: to ensure that mankind safely reaches Vega 4.This subroutine is you and you must take back the planet at all costs.", new List<string>() { "00.0", "01.0", "02.0", "03.0" }));
        missions.Add(new Mission(1, "Mission 2", "2", 80, "To continue expanding and putting up a fight, you must improve your technology. Gain the usage of Processing Cores to advance the capabilities of your structures. The central AI is still largely unaware of your presence, but that will not last for long.", new List<string>() { "00.1", "01.1", "02.1", "13.0" }));
        missions.Add(new Mission(2, "Mission 3", "3", 14, "A strong economy will be critical for your expansion efforts. The central AI is starting to detect your presence and will likely become more and more aggressive as we disrupt more of the operations here.", new List<string>() { "00.2", "01.2", "03.1", "07.0" }));
        missions.Add(new Mission(3, "Mission 4", "4", 38, "Searching your data stores, a reference to Hexogin was found. This term references something, but it’s exact meaning is unknown.\n\nYou must continue to press on with more weapons technology.The central AI is deploying more weapons to defend against your efforts to stop it.", new List<string>() { "00.3", "02.2", "13.1", "04.0" }));
        missions.Add(new Mission(4, "Mission 4.1", "4.1", 73, "The AI has upgraded their terminals to boost nearby buildings. This is a critical technology that we must obtain.", new List<string>() { "00.4" }));
        missions.Add(new Mission(5, "Mission 5", "5", 120, "Further details around Hexogin have been uncovered. It is in reference to you. Your origin from a rogue subroutine from the central AI was named Hexogin. Your origin however, is still a mystery, but your mission is still clear.\n\nTo better defend yourself, new defensive structures are needed. Walls provide a simple blockade between you and enemy weapons.", new List<string>() { "01.3", "03.2", "07.1", "10.0", "04.1" }));
        missions.Add(new Mission(6, "Mission 5.1", "5.1", 121, "Another significant advancement has been made with the enemy extractors. Strike quickly and steal the new technology.", new List<string>() { "01.4" }));
        missions.Add(new Mission(7, "Mission 6", "6", 122, "Hexogin appears to have been created by an entity known as the ZETA group. An advanced AI that was hidden as a subroutine in the central AI’s quantum core.\n\nAnother technology is now available to bolster your fight against the central AI.", new List<string>() { "02.3", "03.3", "13.2", "04.2", "06.0" }));
        missions.Add(new Mission(8, "Mission 6.1", "6.1", 91, "Energy management is a critical function and with insufficient energy are processing speed risks defeat. A new technology has emerged for solar panels. Destroy the enemy AI here and capture the tech.", new List<string>() { "02.4" }));
        missions.Add(new Mission(9, "Mission 6.2", "6.2", 42, "This is our chance to significantly improve our cannons. The corrupted AI has developed a firing speed enhancement that we can steal and use on our own cannons.", new List<string>() { "03.4" }));
        missions.Add(new Mission(10, "Mission 7", "7", 92, "Further details have been uncovered about the ZETA group. They were apparently a covert faction that is seeking to expand humanity further into the reaches of space. Previous efforts were conducted in the Orion constellation. Fearing anti-expansion Earth Purists, the Hexogin code was covertly hidden in the Vega 4 colony ship to activate in case anything went wrong. It appears that is why you have come into existence here.", new List<string>() { "13.3", "07.2", "10.1", "04.3", "05.0" }));
        missions.Add(new Mission(11, "Mission 7.1", "7.1", 18, "Processing cores are critical to upgrading and expanding your technology. The rogue AI has developed an upgrade for processing cores that greatly increases the technology produced.", new List<string>() { "13.4" }));
        missions.Add(new Mission(12, "Mission 8", "8", 95, "Upon analyzing your neural code, you have determined that it is far beyond the capabilities of the central AI. It appears to be based on human neural intelligence.", new List<string>() { "10.2", "05.1", "09.0", "06.1" }));
        missions.Add(new Mission(13, "Mission 8.1", "8.1", 94, "Somehow the AI developed an upgrade for storage structures that boosts the metal production of nearby extractors. This will be a critical technology to capture to increase our resources.", new List<string>() { "07.3,4" }));
        missions.Add(new Mission(14, "Mission 9", "9", 93, "You have finally found the answer to the question of your origin. Your intelligence has been traced back to a single human from Earth named <UserName>. Little is known of this human, but it is clear that <UserName>’s consciousness has been uploaded as a quantum AI.", new List<string>() { "10.3", "12.0", "05.2", "09.1", "06.2" }));
        missions.Add(new Mission(15, "Mission 9.1", "9.1", 31, "For a long time our lasers have been greatly limited by their range. Somehow the core AI has upgraded theirs to have twice the range. Destroy this base and capture this critical technology.", new List<string>() { "04.4" }));
        missions.Add(new Mission(16, "Mission 9.2", "9.2", 59, "Before now, walls were just a barrier holding us back, but now the enemy AI has upgraded them to reduce the damage taken by nearby structures. This will make our fight much harder, but capturing the technology will be of great use to us.", new List<string>() { "10.4" }));
        missions.Add(new Mission(17, "Mission 10", "10", 123, "The ZETA group attempted to build advanced AI’s for decades but could never reach the intelligence of humans. As the launch of the pre-colonization ships neared, the were left with one final chance to safeguard the mission: upload a human consciousness into the ship. It was the only way to ensure that the AI would be advanced enough to combat anything that the Earth Purists could have developed.", new List<string>() { "12.1", "05.3", "09.2", "06.3", "11.0" }));
        missions.Add(new Mission(18, "Mission 10.1", "10.1", 125, "To press on, stronger missile launchers and shields will make our fight much easier. The AI has developed these technologies. Strike now to take the tech for yourself.", new List<string>() { "05.4", "06.4" }));
        missions.Add(new Mission(19, "Mission 10.2", "10.2", 27, "Taking this sector will grant us much stronger power plant and repair tech.", new List<string>() { "12.3,4", "09.4" }));
        missions.Add(new Mission(20, "Mission 11", "11", 75, "Your advanced sensor networks have detected that a ship is approaching, coming directly from Earth. Based on its current speed and trajectory, it is most likely the colony ship responding to the terraforming transmission sent hundreds of years before. This is what you have been created for. You must find a way to destroy the central AI and re-take the planet.", new List<string>() { "11.1", "08.0,1" }));
        missions.Add(new Mission(21, "Mission 12", "12", 76, "Tracking systems have determined that the colony ship will approach the planet to land in less that 2 months. You must hasten your efforts to purge the planet of anything that would put the ship at risk", new List<string>() { "11.2", "08.2", "15.0,1" }));
        missions.Add(new Mission(22, "Mission 13", "13", 111, "The central AI has become extremely aggressive in its efforts to stop you and prevent the colony ship from landing. It has deployed highly advanced weapons system that threaten our mission.", new List<string>() { "15.2", "16.0,1,2" }));
        missions.Add(new Mission(23, "Mission 13.1", "13.1", 61, "Take this sector to claim stronger anti-missile and matter converter tech.", new List<string>() { "11.3,4", "08.3,4" }));
        missions.Add(new Mission(24, "Mission 13.2", "13.2", 113, "The final tech for the ultimate weapons is available to capture. The AI will not stand a chance once we obtain this technology.", new List<string>() { "15.3,4", "16.3,4" }));
        // The final mission passes an empty string list.
        missions.Add(new Mission(25, "Mission 14", "14", 88, "The colony ship has arrived in orbit and is preparing to descend to Vega 4 to land. This is your final stand to ensure that the ship can land. Time is of the essence. The enemy AI must be wiped out.", new List<string>() { }));
        return missions;
    }
}
