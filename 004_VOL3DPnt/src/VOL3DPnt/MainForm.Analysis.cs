/*
 * Turns loaded points and lines into a triangulated surface for the form. PointCheck and
 * SLineCheck copy the source points oPn into wPn, sort them by x, drop points outside the Uz1..Uz2
 * height window and thin near neighbours, then write the survivors to sPn and set the Px/Py/Pz
 * bounds in jkn; SLineCheck also maps the source lines oLn onto sPn indices as sLn and flags their
 * end points. TriangleCreate and TriangleCreateS then call HugeTriMake, which appends a grid of
 * enclosing points and triangles sized from those bounds, and insert the sPn points one at a time,
 * flipping edges by a circumcircle test. The S variant keeps sLn edges and forces them in.
 * Triangles live in sTr, and the build steps pair each triangle they add or replace with
 * put_ln3/put_trJ and each removal with del_ln3/del_trJ, keeping the edge records and the x-keyed
 * jTr index in step. The long steps take a BackgroundWorker, report progress and return false with
 * e.Cancel set when cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace VOL3DPnt
{
    public partial class MainForm : Form
    {
//
// 条件初期化
//
public bool JknInit()
{
	// Defaults: a point range of ±1000 in X and Y and 0 to 100 in Z, and a height window Uz1..Uz2
	// that the point checks use to drop points, so any z below 0.001, including 0, is dropped. The
	// point checks overwrite the Px/Py/Pz values once points are loaded, and HugeTriMake sizes its
	// grid from them.
	jkn.Px1 = -1000;					//点範囲条件
	jkn.Px2 =  1000;					//点範囲条件
	jkn.Py1 = -1000;					//点範囲条件
	jkn.Py2 =  1000;					//点範囲条件
	jkn.Pz1 =     0;					//点範囲条件
	jkn.Pz2 =   100;					//点範囲条件
	jkn.Uz1 =    0.001;					//点範囲条件
	jkn.Uz2 =  9999;					//点範囲条件
	jkn.Gz1 =     0;					//基準高範囲
	jkn.Gz2 = 10000;					//基準高範囲
	jkn.PDispSW = 1;					//点表示スイッチ
	jkn.LDispSW = 1;					//線表示スイッチ
	jkn.SDispSW = 1;					//座標表示スイッチ
	jkn.KDispSW = 0;					//格子表示スイッチ
	jkn.SlineSW = 1;					//指定線切リスイッチ
	jkn.SlineKB = 1;					//高優先複数点スイッチ
	jkn.NearSW = 1;						//近接点間引きスイッチ
	jkn.NearDist = 0.1;					//近接点間引き幅
	jkn.Ksx = 0;						//格子X開始位置
	jkn.Ksy = 0;						//格子Y開始位置
	jkn.Knx = 10;						//格子X分割数
	jkn.Kny = 10;						//格子Y分割数
	jkn.Kdx = 20;						//格子X間隔
	jkn.Kdy = 20;						//格子Y間隔
	jkn.Krt = 0;						//格子回転角
	jkn.Ki = 0;							//格子i番目
	jkn.Kj = 0;							//格子j番目
	jkn.KDs = 0;						//格子距離
	jkn.KZh = 0;						//格子高
	jkn.keta_k = 3;						//算出桁数
	jkn.GridType = 2;					//格子形態
	// Computed from the spacings set just above, so it is 40 here and does not follow later
	// changes to Kdx or Kdy.
	jkn.GridDist = jkn.Kdx + jkn.Kdy;	//格子間隔大
	jkn.DXFextSW = 1;					//DXF範囲拡張
	jkn.DXFentSW = 1;					//DXF値変換表示
	jkn.DXFmmSW = 0;					//DXF緯経度mm変換
	jkn.CSVtypeSW = 1;					//取込形式CSV

	jkn.CSVinTime = "";					//csv取込時間
	jkn.DXFinTime = "";					//DXF取込時間
	jkn.WkFinTime = "";					//WK取込時間
	jkn.WkFoutTime = "";				//WK作成時間
	jkn.sPnTime = "";					//点検出時間
	jkn.sTrTime = "";					//点検出時間
	jkn.KSHTime = "";					//点検出時間

	return true;
}
//
// ディスプレイの初期化
//
public bool DjknInit()
{
	Init_Camera_Position();				//カメラの初期化

	return true;
}
//
// Huge三角の作成
//
public bool HugeTriMake()
{
	// The grid reaches one unit past the point range on each side, so every point within the Px/Py
	// range lies inside it; e.g. Px1 = 0, Px2 = 98 and devX = 2 give x1 = -1, x2 = 99, dx = 50 and
	// grid columns at -1, 49 and 99.
	double x1 = jkn.Px1 - 1;
	double x2 = jkn.Px2 + 1;
	double y1 = jkn.Py1 - 1;
	double y2 = jkn.Py2 + 1;
	double dy = (y2 - y1) / devY;
	double dx = (x2 - x1) / devX;
	int tn;
//
// 巨大三角の取込み
//
	if (sTr.Count > 0)
	{
// When triangles already exist, the grid points from an earlier call are taken out of sPn before
// the new ones are appended.
for (int j = 0; j < devY + 1; j++)
{
for (int i = 0; i < devX + 1; i++)
{
	sPn.Remove(hugePnt[i, j]);
	}
	}
	}

for (int j = 0; j < devY + 1; j++)
{
for (int i = 0; i < devX + 1; i++)
{
	// Grid points get n = -1 and z = 0, and the n of -1 makes the triangle builders skip them as
	// points to insert; hugeNum records the sPn index each one receives, which is at the end of
	// the list, above every real point.
	hugePnt[i, j] = new Point(-1, x1 + dx * i, y1 + dy * j, 0);
    hugeNum[i, j] = sPn.Count;
	sPn.Add(hugePnt[i, j]);
	}
	}
//
// Huge三角の四角形毎の作成
//
	tn = 0;
for (int j = 0; j < devY; j++)
{
	for (int i = 0; i < devX; i++)
	{
//
// 三角１
//
		tn = sTr.Count;
		// Each cell is split along the diagonal from (i+1, j) to (i, j+1): the first triangle
		// takes the lower-left corner and the second the upper-right. Both are registered with
		// put_ln3 and put_trJ so the point search and the edge lookups can find them.
		sTr.Add(new STri(hugeNum[i + 0, j + 0], hugeNum[i + 1, j + 0], hugeNum[i + 0, j + 1]));
		sTr[tn].OuterCircle(hugePnt[i + 0, j + 0], hugePnt[i + 1, j + 0], hugePnt[i + 0, j + 1]);
        put_ln3(sTr[tn].p1, sTr[tn].p2, sTr[tn].p3, tn);
        put_trJ(sTr[tn].jp.x, tn);
//
// 三角２
//
		tn = sTr.Count;
		sTr.Add(new STri(hugeNum[i + 1, j + 0], hugeNum[i + 1, j + 1], hugeNum[i + 0, j + 1]));
		sTr[tn].OuterCircle(hugePnt[i + 1, j + 0], hugePnt[i + 1, j + 1], hugePnt[i + 0, j + 1]);
        put_ln3(sTr[tn].p1, sTr[tn].p2, sTr[tn].p3, tn);
        put_trJ(sTr[tn].jp.x, tn);
		}
	}
	return true;
}
//
// Huge三角の削除
//
public bool HugeTriRemove()
{
	int tn;

// Removing the grid points shrinks sPn back, so a triangle vertex index at or above the new count,
// or below zero, refers to a grid point; the loop below uses that to find triangles that touch the
// grid.
for (int j = 0; j < devY + 1; j++)
{
for (int i = 0; i < devX + 1; i++)
{
	sPn.Remove(hugePnt[i, j]);
	}
	}

	// Such triangles have their edges unregistered and are marked with p1 = -1 rather than removed
	// from sTr, so the positions of the other triangles stay unchanged.
	for (tn = sTr.Count - 1; tn >= 0; tn--)
	{
		if (sTr[tn].p1 < 0 || sTr[tn].p1 >= sPn.Count)
		{
		    del_ln3(sTr[tn].p1, sTr[tn].p2, sTr[tn].p3, tn);
			sTr[tn].p1 = -1;
			continue;
		}
		if (sTr[tn].p2 < 0 || sTr[tn].p2 >= sPn.Count)
		{
		    del_ln3(sTr[tn].p1, sTr[tn].p2, sTr[tn].p3, tn);
			sTr[tn].p1 = -1;
			continue;
		}
		if (sTr[tn].p3 < 0 || sTr[tn].p3 >= sPn.Count)
		{
		    del_ln3(sTr[tn].p1, sTr[tn].p2, sTr[tn].p3, tn);
			sTr[tn].p1 = -1;
			continue;
		}
	}
	return true;
}
//
// 点群のチェック
//
public bool PointCheck(BackgroundWorker bgWorker, DoWorkEventArgs e)
{
	// Seeding with the point count makes the jitter below repeat exactly for the same input.
	Random rnd = new Random(oPn.Count);
	double gsa;
	int oi;
	int wi;
	int a;
	int c;
	int db;

//
// ワーク点作成
//
    wPn.Clear();
	// The first 30 progress steps cover this copy loop, and the neighbour pass reports from 30
	// on, about 70 more steps.
	db = (oPn.Count / 30) + 1;
    for (int i = 0; i < oPn.Count; i++)
    {
		if (bgWorker.CancellationPending)
		{
			e.Cancel = true;
			return false;
		}
		if ((i % db) == db - 1)
		{
			bgWorker.ReportProgress(i / db);
		}
		// Each copy keeps its source index in n and gets x and y shifted by a random amount below
		// 1e-5; z is kept as it is.
		wPn.Add(new Point(i, oPn[i].x + ((1e-5) * rnd.NextDouble()), oPn[i].y + ((1e-5) * rnd.NextDouble()), oPn[i].z));
    }
//
// ワーク点Xソート
//
	wPn.Sort(Point.CompareX);
//
// ワーク点範囲チェック
//
	for (int i = 0; i < wPn.Count; i++)
	{
		// n = -1 marks a point as dropped; only z within Uz1..Uz2 inclusive survives.
		if (wPn[i].n >= 0)
		{
			if (wPn[i].z < jkn.Uz1)
			{
				wPn[i].n = -1;
				continue;
			}
			if (wPn[i].z > jkn.Uz2)
			{
				wPn[i].n = -1;
				continue;
			}
		}
	}
//
// ワーク点のチェック
//
	gsa = GOSA;
	// gsa is the thinning width: GOSA alone, or the larger of GOSA and NearDist when NearSW is on;
	// e.g. a NearDist of 0.1 above a smaller GOSA gives 0.1.
	if (jkn.NearSW != 0)
	{
		gsa = Math.Max(gsa, jkn.NearDist);
	}
	db = (wPn.Count / 70) + 1;
	for (oi = 0; oi < wPn.Count - 1; oi++)
	{
		if (bgWorker.CancellationPending)
		{
			e.Cancel = true;
			return false;
		}
		if ((oi % db) == db - 1)
		{
			bgWorker.ReportProgress(30 + (oi / db));
		}
		if (wPn[oi].n < 0)
		{
			continue;
		}
		for (wi = oi + 1; wi < wPn.Count; wi++)
		{
			if (wPn[wi].n < 0)
			{
				continue;
			}
			// wPn is sorted by x, so once a later point lies more than gsa to the right, no
			// further point can be within gsa and the scan stops.
			if (wPn[oi].x + gsa < wPn[wi].x)
			{
				break;
			}
			// e.g. gsa 0.1, point A at x 0 with z 5 and point B at x 0.05 with the same y: the
			// distance is 0.05 < 0.1 and A is higher, so B is dropped and the scan goes on; had B
			// been at z 7, A would be dropped and the scan would end.
			if (wPn[oi].Dist(wPn[wi]) < gsa)
			{
					// Of two close points the higher one is kept; on equal heights the later one
					// in X order stays. A dropped point drops no further neighbours.
					if (wPn[oi].z > wPn[wi].z)
					{
						wPn[wi].n = -1;
						continue;
					}
				wPn[oi].n = -1;
				break;
			}
		}
	}
//
// ワーク点をソート
//
    sPn.Clear();
	for (a = 0; a < wPn.Count; a++)
	{
		if (wPn[a].n < 0)
		{
			continue;
		}
		// Only surviving points reach sPn, in x order, each still carrying its source index in n.
		sPn.Add(new Point(wPn[a].n, wPn[a].x, wPn[a].y, wPn[a].z));
	}
//
// 有効点が無い
//
    if (sPn.Count < 2)
    {
        // Fewer than two surviving points returns false before the bounds are touched, so jkn
        // keeps its previous Px/Py/Pz.
        return (false);
    }
//
// ワーク点が２点以上ならにＸＹ範囲設定
//
	c = 0;
	// Sets the Px, Py and Pz bounds to the exact extent of sPn, starting from its first point;
	// HugeTriMake later widens the X and Y bounds by one.
	for (a = 0; a < sPn.Count; a++)
	{
		if (sPn[a].n < 0)
		{
			continue;
		}
		if (c == 0)
		{
			c = 1;
			jkn.Px1 = sPn[a].x;
			jkn.Px2 = sPn[a].x;
			jkn.Py1 = sPn[a].y;
			jkn.Py2 = sPn[a].y;
			jkn.Pz1 = sPn[a].z;
			jkn.Pz2 = sPn[a].z;
			continue;
		}
		if (jkn.Px1 > sPn[a].x)
		{
			jkn.Px1 = sPn[a].x;
		}
		if (jkn.Px2 < sPn[a].x)
		{
			jkn.Px2 = sPn[a].x;
		}
		if (jkn.Py1 > sPn[a].y)
		{
			jkn.Py1 = sPn[a].y;
		}
		if (jkn.Py2 < sPn[a].y)
		{
			jkn.Py2 = sPn[a].y;
		}
		if (jkn.Pz1 > sPn[a].z)
		{
			jkn.Pz1 = sPn[a].z;
		}
		if (jkn.Pz2 < sPn[a].z)
		{
			jkn.Pz2 = sPn[a].z;
		}
	}

	wPn.Clear();

	bgWorker.ReportProgress(100);

	return true;
}
//
// 線群のチェック
//
public bool SLineCheck(BackgroundWorker bgWorker, DoWorkEventArgs e)
{
	Random rnd = new Random(oPn.Count);
	double gsa;
	int oi;
	int wi;
	int a;
	int c;
	int db;
	int icnt;
	int p1;
	int p2;
	int wp1;
	int wp2;

    // Unlike PointCheck, this also keeps lines: wPnwk maps each sorted position to the position of
    // the point it is merged into, and oLn is remapped through that map.
    wPn.Clear();
    wPnwk.Clear();
	db = (oPn.Count / 30) + 1;
    for (int i = 0; i < oPn.Count; i++)
    {
		if (bgWorker.CancellationPending)
		{
			e.Cancel = true;
			return false;
		}
		if ((i % db) == db - 1)
		{
			bgWorker.ReportProgress(i / db);
		}
		wPn.Add(new Point(i, oPn[i].x + ((1e-5) * rnd.NextDouble()), oPn[i].y + ((1e-5) * rnd.NextDouble()), oPn[i].z));
    }
//
// ワーク点Xソート
//
	wPn.Sort(Point.CompareX);
//
// ワーク点登録順を仮設定
//
	for (a = 0; a < wPn.Count; a++)
	{
		// Writes each sorted position back into the n of the matching oPn entry, overwriting it,
		// so the next loop can turn oLn's source indices into sorted positions; wPnwk starts out
		// as the identity.
		oPn[wPn[a].n].n = a;
		wPnwk.Add(a);
	}
    wLn.Clear();
	for (a = 0; a < oLn.Count; a++)
	{
        wLn.Add(new SLine(oPn[oLn[a].p1].n, oPn[oLn[a].p2].n));
    }
//
// ワーク点範囲チェック
//
	for (int i = 0; i < wPn.Count; i++)
	{
		// Points outside Uz1..Uz2 are dropped but keep their identity entry in wPnwk; lines
		// touching them are discarded later, when wPnwk is reset to -1.
		if (wPn[i].z < jkn.Uz1)
		{
			wPn[i].n = -1;
			continue;
		}
		if (wPn[i].z > jkn.Uz2)
		{
			wPn[i].n = -1;
			continue;
		}
	}
//
// ワーク点の点のチェック
//
	gsa = GOSA;
	if (jkn.NearSW != 0)
	{
		gsa = Math.Max(gsa, jkn.NearDist);
	}
	db = (wPn.Count / 70) + 1;
	for (oi = 0; oi < wPn.Count - 1; oi++)
	{
		if (bgWorker.CancellationPending)
		{
			e.Cancel = true;
			return false;
		}
		if ((oi % db) == db - 1)
		{
			bgWorker.ReportProgress(30 + (oi / db));
		}
		if (wPn[oi].n < 0)
		{
			continue;
		}
		for (wi = oi + 1; wi < wPn.Count; wi++)
		{
			if (wPn[wi].n < 0)
			{
				continue;
			}
			if (wPn[oi].x + gsa < wPn[wi].x)
			{
				break;
			}
			if (wPn[oi].Dist(wPn[wi]) < gsa)
			{
				// The earlier point in x order survives whatever the heights. The dropped point is
				// mapped to it, so lines ending at the dropped point move onto the survivor. Only
				// dropped entries ever change, so a live oi still maps to itself.
				wPn[wi].n = -1;
				wPnwk[wi] = wPnwk[oi];
			}
		}
	}
//
// ワーク線の付け直し
//
	for (a = 0; a < wLn.Count; a++)
	{
		p1 = wLn[a].p1;
		p2 = wLn[a].p2;
		// Both ends are remapped and stored smaller first; e.g. a line from 7 to 3, with 7 merged
		// into 5, becomes (3, 5).
		wLn[a].p1 = Math.Min(wPnwk[p1], wPnwk[p2]);
		wLn[a].p2 = Math.Max(wPnwk[p1], wPnwk[p2]);
    }
    // With its ends ordered min,max, sorting lets the duplicate check below compare each line
    // only with the last one added.
    wLn.Sort(SLine.CompareL);
//
// ワーク点仮設定をクリアー
//
	for (a = 0; a < wPnwk.Count; a++)
	{
		// wPnwk is reused: it is reset to -1 and then rebuilt so each surviving sorted position
		// maps to its sPn index, while each dropped position stays -1.
		wPnwk[a] = -1;
	}

//
// ソート点の作成
//
    sPn.Clear();
    c = 0;
	for (a = 0; a < wPn.Count; a++)
	{
		if (wPn[a].n < 0)
		{
			continue;
		}
		sPn.Add(new Point(wPn[a].n, wPn[a].x, wPn[a].y, wPn[a].z));
		wPnwk[a] = c;
		c = c + 1;
	}
//
// ソート線の作成
//
    sLn.Clear();
	icnt = 0;
	for (a = 0; a < wLn.Count; a++)
	{
		// e.g. if only sorted position 2 was dropped, positions 3 and 5 map to sPn indices 2 and
		// 4, so line (3, 5) becomes (2, 4).
		wp1 = Math.Min(wPnwk[wLn[a].p1], wPnwk[wLn[a].p2]);
		wp2 = Math.Max(wPnwk[wLn[a].p1], wPnwk[wLn[a].p2]);
		// A line is discarded when an end was dropped by the height window (-1) or when both of
		// its ends were merged into one point.
		if (wp1 < 0 || wp2 < 0)
		{
			continue;
		}
		if (wp1 == wp2)
		{
			continue;
		}
//
// 重複チェック
//
		if (icnt > 0)
		{
			if (wp1 == sLn[icnt - 1].p1)
			{
				if (wp2 == sLn[icnt - 1].p2)
				{
					continue;
				}
			}
		}
		sLn.Add(new SLine(wp1, wp2));
		// sw = 1 marks points that end a kept line; TriangleCreateS inserts these in its first
		// pass.
		sPn[wp1].sw = 1;
		sPn[wp2].sw = 1;
		icnt = icnt + 1;
	}
	sLn.Sort(SLine.CompareL);
//
// 有効点が無い
//
    if (sPn.Count < 2)
    {
        return (false);
    }
//
// ワーク点が２点以上ならにＸＹ範囲設定
//
	c = 0;
	for (a = 0; a < sPn.Count; a++)
	{
		if (sPn[a].n < 0)
		{
			continue;
		}
		if (c == 0)
		{
			c = 1;
			jkn.Px1 = sPn[a].x;
			jkn.Px2 = sPn[a].x;
			jkn.Py1 = sPn[a].y;
			jkn.Py2 = sPn[a].y;
			jkn.Pz1 = sPn[a].z;
			jkn.Pz2 = sPn[a].z;
			continue;
		}
		if (jkn.Px1 > sPn[a].x)
		{
			jkn.Px1 = sPn[a].x;
		}
		if (jkn.Px2 < sPn[a].x)
		{
			jkn.Px2 = sPn[a].x;
		}
		if (jkn.Py1 > sPn[a].y)
		{
			jkn.Py1 = sPn[a].y;
		}
		if (jkn.Py2 < sPn[a].y)
		{
			jkn.Py2 = sPn[a].y;
		}
		if (jkn.Pz1 > sPn[a].z)
		{
			jkn.Pz1 = sPn[a].z;
		}
		if (jkn.Pz2 < sPn[a].z)
		{
			jkn.Pz2 = sPn[a].z;
		}
	}

	wPn.Clear();
	wPnwk.Clear();
	wLn.Clear();

	bgWorker.ReportProgress(100);

	return true;
}
//
// deロネー法に基づく三角形作成
//
public bool TriangleCreate(BackgroundWorker bgWorker, DoWorkEventArgs e)
{
	// a is the stack of edges still to test; each PLine carries an edge p1-p2 and a third point
	// p3, and edges through p3 are not pushed again after a flip.
	List<PLine> a = new List<PLine>();
	int t1;
	int t2;
	int p1 = 0;
	int p2 = 0;
	int p3 = 0;
	int s;
	int c;
	int t;
	int st;					//対象三角
	int db;
	int dsw = 0;
	TLine l = new TLine(0, 0, -1, -1);
//
	HugeTriMake();
//
	db = (sPn.Count / 100) + 1;
	for (s = 0; s < sPn.Count; s++)
	{
		if (bgWorker.CancellationPending)
		{
			e.Cancel = true;
			return false;
		}
		if ((s % db) == db - 1)
		{
			bgWorker.ReportProgress(s / db);
		}
		if (sPn[s].n < 0)
		{
			continue;
		}
		a.Clear();
//
// 点を含む三角形の開始三角
//
		c = find_trJ(sPn[s].x);
		// The search starts at the jTr position that find_trJ gives for the point's x and widens
		// one step at a time, trying c+i and then c-i. It stops when TriInOut accepts a triangle
		// or when both ends of jTr have been passed.
		st = -1;
		for (int i = 0; i < jTr.Count; i++)
		{
			if ((c - i) < 0 && (c + i) >= jTr.Count)
			{
				break;
			}
			t = c + i;
			if (t < jTr.Count)
			{
				t2 = jTr[t].t;
				if (TriInOut(sTr[t2].p1, sTr[t2].p2, sTr[t2].p3, s))
				{
					st = t2;
					p1 = sTr[t2].p1;
					p2 = sTr[t2].p2;
					p3 = sTr[t2].p3;
					break;
				}
			}
			t = c - i;
			if (t >= 0)
			{
				t2 = jTr[t].t;
				if (TriInOut(sTr[t2].p1, sTr[t2].p2, sTr[t2].p3, s))
				{
					st = t2;
					p1 = sTr[t2].p1;
					p2 = sTr[t2].p2;
					p3 = sTr[t2].p3;
					break;
				}
			}
		}
//
// 開始三角が存在した
//
		if (st >= 0)
		{
			// The containing triangle's edges and jTr entry are removed before sTr[st] is
			// overwritten below, because they are found from its old vertices and jp.
			del_ln3(p1, p2, p3, st);
			del_trJ(sTr[st].jp.x, st);
//
// 三角を分割
//
			t1 = sTr.Count;
			// The triangle is split into three around s: two new triangles are appended and the
			// third reuses slot st, so existing indices into sTr stay valid.
			sTr.Add(new STri(s, p1, p2));
			sTr[t1].OuterCircle(sPn[s], sPn[p1], sPn[p2]);
			put_ln3(s, p1, p2, t1);
			put_trJ(sTr[t1].jp.x, t1);

			t2 = sTr.Count;
			sTr.Add(new STri(s, p2, p3));
			sTr[t2].OuterCircle(sPn[s], sPn[p2], sPn[p3]);
			put_ln3(s, p2, p3, t2);
			put_trJ(sTr[t2].jp.x, t2);

			c = st;
			sTr[c] = new STri(s, p3, p1);
			sTr[c].OuterCircle(sPn[s], sPn[p3], sPn[p1]);
			put_ln3(s, p3, p1, c);
			put_trJ(sTr[c].jp.x, c);

			// The three outer edges, each with s as the third point, seed the stack.
			a.Add(new PLine(p1, p2, s));
			a.Add(new PLine(p2, p3, s));
			a.Add(new PLine(p3, p1, s));
//
// 新規三角形のチェック
//
			for (; ; )
			{
				if (a.Count == 0)
				{
					break;
				}
				p1 = a[a.Count - 1].p1;
				p2 = a[a.Count - 1].p2;
				p3 = a[a.Count - 1].p3;
				a.RemoveAt(a.Count - 1);
				// get_ln fills l for edge p1-p2 with t1 and t2, the triangles on its two sides,
				// and n1 and n2, their third points, as the del_ln3 calls below use them; a
				// negative triangle means the edge has only one side and is left as it is.
				if (get_ln(p1, p2, ref l))
				{
					t1 = l.t1;
					if (t1 >= 0)
					{
						t2 = l.t2;
						if (t2 >= 0)
						{
							STri w2 = sTr[t1];
							int  d1 = l.n1;
							int  d2 = l.n2;
							// If d2 lies inside the circumcircle of triangle p1-p2-d1 (centre cp,
							// radius cr), the shared edge is flipped: both triangles are rebuilt
							// on the diagonal d1-d2 in the same slots.
							if (w2.cp.Dist(sPn[d2]) < w2.cr)
							{
								del_ln3(p1, p2, d1, t1);
								del_trJ(sTr[t1].jp.x, t1);
								del_ln3(p1, p2, d2, t2);
								del_trJ(sTr[t2].jp.x, t2);
								sTr[t1] = new STri(p1, d1, d2);
								sTr[t1].OuterCircle(sPn[p1], sPn[d1], sPn[d2]);
								put_ln3(p1, d1, d2, t1);
								put_trJ(sTr[t1].jp.x, t1);
								sTr[t2] = new STri(p2, d1, d2);
								sTr[t2].OuterCircle(sPn[p2], sPn[d1], sPn[d2]);
								put_ln3(p2, d1, d2, t2);
								put_trJ(sTr[t2].jp.x, t2);
								// Of the four outer edges of the new pair, those through p3 are
								// skipped; e.g. when d2 equals p3, only p1-d1 and p2-d1 are
								// pushed.
								if (d1 != p3)
								{
									a.Add(new PLine(p1, d1, d2));
								}
								if (d2 != p3)
								{
									a.Add(new PLine(p1, d2, d1));
								}
								if (d1 != p3)
								{
									a.Add(new PLine(p2, d1, d2));
								}
								if (d2 != p3)
								{
									a.Add(new PLine(p2, d2, d1));
								}
							}
						}
					}
				}
				else
				{
					MessageDisp("指定した線分が見つからない");
				}
			}
		}
		else
		{
			// Only the first point with no containing triangle is reported; later ones are skipped
			// without a message.
			if (dsw == 0)
			{
				MessageDisp("点["+s.ToString()+"]を含む三角が見つからない");
			}
			dsw = 1;
		}
	}

	bgWorker.ReportProgress(100);

	return true;
}
//
// 指定線を意識したdeロネー法に基づく三角形作成
//
public bool TriangleCreateS(BackgroundWorker bgWorker, DoWorkEventArgs e)
{
	List<PLine> a = new List<PLine>();
	double px1;					//　点１Ｘ
	double py1;					//　点１Ｙ
	double px2;					//　点２Ｘ
	double py2;					//　点２Ｙ
	double px11;				//　対象点１Ｘ
	double py11;				//　対象点１Ｙ
	double px12;				//　対象点２Ｘ
	double py12;				//　対象点２Ｙ

	// b collects the edges found against the current sLn line in the repair pass below.
	List<SLine> b = new List<SLine>();
	List<SLine> d = new List<SLine>();
	int t1;
	int t2;
	int p1 = 0;
	int p2 = 0;
	int p3 = 0;
	int p4;
	int p5;
	int s;
	int c;
	int t;
	int st;					//対象三角
	int cnt;
	int db;
	int di;
	int hsw;
	int dsw = 0;
	TLine l = new TLine(0, 0, -1, -1);
//
	HugeTriMake();
//
	db = sPn.Count / 50 + 1;
	// With SlineKB at 1, the insertion counter is scaled to reach about 50, which leaves the upper
	// half of the progress range to the repair pass.
	if (jkn.SlineKB != 1)
	{
		db = sPn.Count / 100 + 1;
	}
	di = 0;
	// Two passes over sPn. Pass 0 skips points with sw 0, so the line ends that SLineCheck marked
	// with sw 1 go in first; pass 1 skips points with sw 1 and inserts the rest.
	for (hsw = 0; hsw < 2; hsw++) 
	{
	for (s = 0; s < sPn.Count; s++)
	{
		if (sPn[s].sw == hsw)
		{
			continue;
		}
		if (bgWorker.CancellationPending)
		{
			e.Cancel = true;
			return false;
		}
		di = di + 1;
		if ((di % db) == db - 1)
		{
			bgWorker.ReportProgress(di / db);
		}
		if (sPn[s].n < 0)
		{
			continue;
		}
		a.Clear();
//
// 点を含む三角形の開始三角
//
		c = find_trJ(sPn[s].x);
		st = -1;
		for (int i = 0; i < jTr.Count; i++)
		{
			if ((c - i) < 0 && (c + i) >= jTr.Count)
			{
				break;
			}
			t = c + i;
			if (t < jTr.Count)
			{
				t2 = jTr[t].t;
				if (TriInOut(sTr[t2].p1, sTr[t2].p2, sTr[t2].p3, s))
				{
					st = t2;
					p1 = sTr[t2].p1;
					p2 = sTr[t2].p2;
					p3 = sTr[t2].p3;
					break;
				}
			}
//
// 逆方向も見てしまう
//
			t = c - i;
			if (t >= 0)
			{
				t2 = jTr[t].t;
				if (TriInOut(sTr[t2].p1, sTr[t2].p2, sTr[t2].p3, s))
				{
					st = t2;
					p1 = sTr[t2].p1;
					p2 = sTr[t2].p2;
					p3 = sTr[t2].p3;
					break;
				}
			}
		}
//
// 開始三角が存在した
//
		if (st >= 0)
		{
			del_ln3(p1, p2, p3, st);
			// Here the jTr key is recomputed as the mean x of the triangle's three vertices rather
			// than read from jp.
			del_trJ((sPn[p1].x + sPn[p2].x + sPn[p3].x) / 3, st);
//
// 三角を分割
//
			t1 = sTr.Count;
			sTr.Add(new STri(s, p1, p2));
			sTr[t1].OuterCircle(sPn[s], sPn[p1], sPn[p2]);
			put_ln3(s, p1, p2, t1);
			put_trJ((sPn[s].x + sPn[p1].x + sPn[p2].x) / 3, t1);

			t2 = sTr.Count;
			sTr.Add(new STri(s, p2, p3));
			sTr[t2].OuterCircle(sPn[s], sPn[p2], sPn[p3]);
			put_ln3(s, p2, p3, t2);
			put_trJ((sPn[s].x + sPn[p2].x + sPn[p3].x) / 3, t2);

			c = st;
			sTr[c] = new STri(s, p3, p1);
			sTr[c].OuterCircle(sPn[s], sPn[p3], sPn[p1]);
			put_ln3(s, p3, p1, c);
			put_trJ((sPn[s].x + sPn[p3].x + sPn[p1].x) / 3, c);

			a.Add(new PLine(p1, p2, s));
			a.Add(new PLine(p2, p3, s));
			a.Add(new PLine(p3, p1, s));
//
// 新規三角形のチェック
//
			while (a.Count > 0)
			{
				if (bgWorker.CancellationPending)
				{
					e.Cancel = true;
					return false;
				}
				p1 = a[a.Count - 1].p1;
				p2 = a[a.Count - 1].p2;
				p3 = a[a.Count - 1].p3;
				a.RemoveAt(a.Count - 1);
				// Edges that find_Sln reports as sLn lines are never flipped.
				if (find_Sln(p1, p2))
				{
					continue;
				}
				if (get_ln(p1, p2, ref l))
				{
					t1 = l.t1;
					if (t1 >= 0)
					{
						t2 = l.t2;
						if (t2 >= 0)
						{
							p4 = l.n1;
							p5 = l.n2;
							// When the opposite diagonal p4-p5 is itself an sLn line, the circle
							// test is skipped. The edge is flipped only when GaiSeki gives
							// opposite signs for p1 and p2 against p4-p5, which brings that line
							// into the triangulation.
							if (find_Sln(p4, p5))
							{
								if (GaiSeki(p1, p4, p5) * GaiSeki(p2, p4, p5) < 0)
								{
									del_ln3(p1, p2, p4, t1);
									del_trJ((sPn[p1].x + sPn[p2].x + sPn[p4].x) / 3, t1);
									del_ln3(p1, p2, p5, t2);
									del_trJ((sPn[p1].x + sPn[p2].x + sPn[p5].x) / 3, t2);
									sTr[t1] = new STri(p1, p4, p5);
									sTr[t1].OuterCircle(sPn[p1], sPn[p4], sPn[p5]);
									put_ln3(p1, p4, p5, t1);
									put_trJ((sPn[p1].x + sPn[p4].x + sPn[p5].x) / 3, t1);
									sTr[t2] = new STri(p2, p4, p5);
									sTr[t2].OuterCircle(sPn[p2], sPn[p4], sPn[p5]);
									put_ln3(p2, p4, p5, t2);
									put_trJ((sPn[p2].x + sPn[p4].x + sPn[p5].x) / 3, t2);
									if (p4 != p3)
									{
										a.Add(new PLine(p1, p4, p5));
									}
									if (p5 != p3)
									{
										a.Add(new PLine(p1, p5, p4));
									}
									if (p4 != p3)
									{
										a.Add(new PLine(p2, p4, p5));
									}
									if (p5 != p3)
									{
										a.Add(new PLine(p2, p5, p4));
									}
								}
								continue;
							}
							// Otherwise the same circumcircle test and flip as in TriangleCreate
							// apply.
							STri w2 = sTr[t1];
							if (w2.cp.Dist(sPn[p5]) < w2.cr)
							{
								del_ln3(p1, p2, p4, t1);
								del_trJ((sPn[p1].x + sPn[p2].x + sPn[p4].x) / 3, t1);
								del_ln3(p1, p2, p5, t2);
								del_trJ((sPn[p1].x + sPn[p2].x + sPn[p5].x) / 3, t2);
								sTr[t1] = new STri(p1, p4, p5);
								sTr[t1].OuterCircle(sPn[p1], sPn[p4], sPn[p5]);
								put_ln3(p1, p4, p5, t1);
								put_trJ((sPn[p1].x + sPn[p4].x + sPn[p5].x) / 3, t1);
								sTr[t2] = new STri(p2, p4, p5);
								sTr[t2].OuterCircle(sPn[p2], sPn[p4], sPn[p5]);
								put_ln3(p2, p4, p5, t2);
								put_trJ((sPn[p2].x + sPn[p4].x + sPn[p5].x) / 3, t2);
								if (p4 != p3)
								{
									a.Add(new PLine(p1, p4, p5));
								}
								if (p5 != p3)
								{
									a.Add(new PLine(p1, p5, p4));
								}
								if (p4 != p3)
								{
									a.Add(new PLine(p2, p4, p5));
								}
								if (p5 != p3)
								{
									a.Add(new PLine(p2, p5, p4));
								}
							}
						}
					}
				}
				else
				{
					MessageDisp("指定した線分が見つからない");
				}
			}
		}
		else
		{
			if (dsw == 0)
			{
				MessageDisp("点[" + s.ToString()+"]を含む三角が見つからない");
			}
			dsw = 1;
		}
	}
//
// 指定線の突き抜けが高優先複数点の時は追加チェックする。
//
	if (hsw == 0 && jkn.SlineKB == 1)
	{
		// Runs after the line ends are inserted and before the other points. Each sLn line with
		// valid ends is checked against the triangulation's edges.
		int db1 = sLn.Count / 50 + 1;
		int di1 = 0;
		bgWorker.ReportProgress(50);
		for (s = 0; s < sLn.Count; s++)
		{
			if (bgWorker.CancellationPending)
			{
				e.Cancel = true;
				return false;
			}
			di1 = di1 + 1;
			if ((di1 % db1) == db1 - 1)
			{
				bgWorker.ReportProgress(50 + di1 / db1);
			}
			if (sLn[s].p1 < 0 || sLn[s].p2 < 0 || sLn[s].p1 >= sPn.Count || sLn[s].p2 >= sPn.Count)
			{
				continue;
			}
			px1 = sPn[sLn[s].p1].x;
			py1 = sPn[sLn[s].p1].y;
			px2 = sPn[sLn[s].p2].x;
			py2 = sPn[sLn[s].p2].y;
			b.Clear();
			d.Clear();
			// Candidate edges come from tLn. Each must have valid ends and triangles on both sides
			// (n1 and n2 not negative), share no end with the line, not be an sLn line itself, and
			// get a true result from KtnCheck with the line's coordinates and its own.
			for (t = 0; t < tLn.Count; t++)
			{
				if (tLn[t].p1 < 0 || tLn[t].p2 < 0 || tLn[t].p1 >= sPn.Count || tLn[t].p2 >= sPn.Count)
				{
					continue;
				}
				if (tLn[t].n1 < 0 || tLn[t].n2 < 0)
				{
					continue;
				}
				if (tLn[t].p1 == sLn[s].p1 ||
				    tLn[t].p1 == sLn[s].p2 ||
				    tLn[t].p2 == sLn[s].p1 ||
				    tLn[t].p2 == sLn[s].p2)
				{
					continue;
				}
				if (find_Sln(tLn[t].p1, tLn[t].p2))
				{
					continue;
				}
				px11 = sPn[tLn[t].p1].x;
				py11 = sPn[tLn[t].p1].y;
				px12 = sPn[tLn[t].p2].x;
				py12 = sPn[tLn[t].p2].y;
				if(KtnCheck(px1, py1, px2, py2, px11, py11, px12, py12))
				{
					b.Add(new SLine(tLn[t].p1, tLn[t].p2));
				}
			}
//
// 新規三角形のチェック
//
			for (; ; )
			{
				if (b.Count == 0)
				{
					break;
				}
				if (bgWorker.CancellationPending)
				{
					e.Cancel = true;
					return false;
				}
				// Each round takes the cnt edges queued at its start from the front of b. An edge
				// goes back on the end when the GaiSeki product is not negative or when its new
				// diagonal p4-p5 would also get a true result from KtnCheck; an edge whose
				// triangles are gone is dropped, and the rest are flipped.
				cnt = b.Count;
				for (int j = 0; j < cnt; j++)
				{
					p1 = b[0].p1;
					p2 = b[0].p2;
					b.RemoveAt(0);
					if (!get_ln(p1, p2, ref l))
					{
						continue;
					}
					t1 = l.t1;
					t2 = l.t2;
					if (t1 < 0 || t2 < 0)
					{
						continue;
					}
					p4 = l.n1;
					p5 = l.n2;
					if (GaiSeki(p1, p4, p5) * GaiSeki(p2, p4, p5) < 0)
					{
						px11 = sPn[p4].x;
						py11 = sPn[p4].y;
						px12 = sPn[p5].x;
						py12 = sPn[p5].y;
						if(KtnCheck(px1, py1, px2, py2, px11, py11, px12, py12))
						{
							b.Add(new SLine(p1, p2));
							continue;
						}
						del_ln3(p1, p2, p4, t1);
						del_trJ((sPn[p1].x + sPn[p2].x + sPn[p4].x) / 3, t1);
						del_ln3(p1, p2, p5, t2);
						del_trJ((sPn[p1].x + sPn[p2].x + sPn[p5].x) / 3, t2);
						sTr[t1] = new STri(p1, p4, p5);
						sTr[t1].OuterCircle(sPn[p1], sPn[p4], sPn[p5]);
						put_ln3(p1, p4, p5, t1);
						put_trJ((sPn[p1].x + sPn[p4].x + sPn[p5].x) / 3, t1);
						sTr[t2] = new STri(p2, p4, p5);
						sTr[t2].OuterCircle(sPn[p2], sPn[p4], sPn[p5]);
						put_ln3(p2, p4, p5, t2);
						put_trJ((sPn[p2].x + sPn[p4].x + sPn[p5].x) / 3, t2);
						continue;
					}
					b.Add(new SLine(p1, p2));
				}
				// A round that ends with as many edges queued as it began with has flipped and
				// dropped nothing, so the repair stops for this line; e.g. 3 queued edges that are
				// all put back end the loop.
				if (cnt == b.Count)
				{
					break;
				}
			}
		}
	}
//
// hswが０、１に対して呼ぶ
//
	}
	bgWorker.ReportProgress(100);

	return true;
}
    }
}
