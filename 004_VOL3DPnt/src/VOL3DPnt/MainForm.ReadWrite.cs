/*
 * Imports drawing geometry and saves or restores the whole working state of the form. DXFRead
 * reads a DXF file twice: the first pass collects the $EXTMIN/$EXTMAX box, and the second turns
 * POINT, LINE, LWPOLYLINE and POLYLINE entities into the shared point list oPn and segment list
 * oLn, whose segments refer to points by list index. PointRange then derives the coordinate and
 * height ranges kept in jkn. WkFWrite and WkFRead store jkn and the oPn, sPn, oLn, sLn and sTr
 * lists as one comma-separated text entry inside a zip archive, in one fixed section order. Long
 * loops show a percentage in ZahyoTextBox and call Application.DoEvents so the form keeps
 * responding; DXFRead and WkFRead also stop and return false when CancelSwitch becomes 1.
 */
using System;
using System.Text;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Compression;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace VOL3DPnt{
	public partial class MainForm : System.Windows.Forms.Form{

		/// <summary>
		/// Returns false on cancel, on any read or parse exception, or when fewer than two points
		/// were produced; the first pass also counts group pairs in Nseq_h so the second pass can
		/// report progress.
		/// </summary>
		public bool DXFRead(string OpenFileName)
		{
			oPn.Clear();
			oLn.Clear();

			int Nseq_h, p_gt;
			double x_x1, y_y1, x_x2, y_y2;
			int DBF, DBFl;
			string opcode;
			double val;
			int val2;
			int i_iMax, count, p_count, p_first;
			double pl_x1, pl_y1, pl_z1, pl_x2, pl_y2, pl_z2, z;
			int c70, c90, n900;
			int n10, n20, n11, n21, z_sw, z_sw2;
			int ent_pt, ent_ln, ent_lw, ent_pl;

			Nseq_h = 0;
			x_x1 = -9.9999999999E+9;
			y_y1 = -9.9999999999E+9;
			x_x2 = 9.9999999999E+9;
			y_y2 = 9.9999999999E+9;

			DBF = 0;
			opcode = "";
			val = 0;
			val2 = 0;
			p_gt = 0;
			DBFl = 0;

			// CancelSwitch is reset here and polled after each DoEvents; a value of 1 aborts the
			// read.
			CancelButton.Visible = true;
			CancelSwitch = 0;

			ZahyoTextBox.Text = "準備中です";
			this.Refresh();
			Application.DoEvents();

			//EXTMIN、EXTMAX系
			try{
				using(StreamReader read = new StreamReader(OpenFileName)){
					while(read.EndOfStream == false){
						// GetDXF returns the group code and puts the raw value line in opcode, so
						// header variable names and section names arrive through opcode.
						DBF = GetDXF(read, ref opcode, ref val, ref val2);
						Nseq_h++;
						Application.DoEvents(); 
						if(CancelSwitch == 1){
							read.Close();
							ZahyoTextBox.Text = "中止しました";
							CancelButton.Visible = false;
							return(false);
						}

						// The opcode tests come before the code tests, so the pair naming $EXTMIN
						// or $EXTMAX sets p_gt instead of falling into the DBF < 10 branch that
						// clears it; ENTITIES sets DBFl, which lets the second pass skip ahead to
						// that section.
						if(opcode == "EOF"){break;
						}else if(opcode == "ENTITIES"){DBFl = 1;//エンティティ部
						}else if(opcode == "$EXTMIN"){p_gt = 1;	//制御
						}else if(opcode == "$EXTMAX"){p_gt = 2;	//制御
						}else if(DBF == 10){
							// p_gt says which variable the following 10 and 20 codes belong to:
							// $EXTMIN followed by 10 = -5.0 and 20 = 3.0 sets x_x1 = -5 and y_y1 =
							// 3.
							if(p_gt==1){x_x1=val; //最大・最小座標読込
							}else if(p_gt==2){x_x2=val;
							}
						}else if(DBF == 20){
							if(p_gt==1){y_y1=val;
							}else if(p_gt==2){y_y2=val;
							}
						
						}else if(DBF < 10){p_gt=0;
						}
					}
					read.Close();
				}
			}catch(Exception e){
				MessageDisp(e.Message);
				CancelButton.Visible = false;
				return(false);
			}

			// When DXFextSW is 0 the header extents are discarded and the wide default box is
			// restored, so no entity with ordinary coordinates is filtered out by position.
			if(jkn.DXFextSW == 0){//拡張t有無
				x_x1 = -9.9999999999E+9;
				y_y1 = -9.9999999999E+9;
				x_x2 = 9.9999999999E+9;
				y_y2 = 9.9999999999E+9;
			}

			//生成処理
			p_count = 0;
			// Progress step is one hundredth of the pair count plus one, so it is never zero; with
			// 250 pairs i_iMax is 3, the text updates when p_count % 3 == 2, and at pair 248 it
			// shows 82 %.
			i_iMax = Nseq_h/100 + 1;
			// count holds the oPn index of the previous kept polyline vertex and p_first the first
			// one; -1 means none yet.
			count = -1;
			pl_x1 = 0;
			pl_y1 = 0;
			pl_z1 = 0;
			pl_x2 = 0;
			pl_y2 = 0;
			pl_z2 = 0;
			c70 = 0;
			p_first = -1;
			z = 0;
			c90 = 0;
			n900 = 0;
			ent_pt = 0;
			ent_ln = 0;
			ent_lw = 0;
			ent_pl = 0;
			n10 = 0;
			n20 = 0;
			z_sw = 0;
			n11 = 0;
			n21 = 0;
			z_sw2 = 0;
			try{
				using(StreamReader read = new StreamReader(OpenFileName)){

					// With DXFentSW 1 and an ENTITIES section found in the first pass, everything
					// before it is skipped, so header, table or block coordinates are not read as
					// entities; p_count still advances so the percentage stays relative to the
					// whole file.
					if(jkn.DXFentSW == 1 && DBFl == 1){//エンティティ部発見
						while(read.EndOfStream == false){
							DBF = GetDXF(read, ref opcode, ref val, ref val2);
							p_count++;
							if(opcode == "ENTITIES"){break;}
						}
					}

					while(read.EndOfStream == false){
						DBF = GetDXF(read, ref opcode, ref val, ref val2);
						p_count++;

						if(p_count%i_iMax == i_iMax -1){
							ZahyoTextBox.Text = (p_count/i_iMax).ToString()+" %";
							this.Refresh();
							Application.DoEvents();
							if(CancelSwitch == 1){
								read.Close();
								oPn.Clear();
								oLn.Clear();
								ZahyoTextBox.Text = "中止しました";
								CancelButton.Visible = false;
								return(false);
							}
						}

						// A code 0 (next entity) or code 10 (next vertex X) means the coordinates
						// gathered so far are complete, so the pending entity is stored here
						// before the new pair is applied further down.
						if(DBF == 0 || DBF == 10){//1図形分取り込み終了時処理
							if(ent_pt == 1){//点
								// A point is stored only after both X (n10) and Y (n20) arrived;
								// the flags are cleared so the same values are not stored twice.
								if(n10 != 0 && n20 != 0){
									ent_pt = 0;
									n10 = 0;
									n20 = 0;
									if(x_x1 <= pl_x1 && x_x2 >= pl_x1 && y_y1 <= pl_y1 && y_y2 >= pl_y1){
										// Each Point gets its list index as its number, which is
										// the index the SLine constructors refer to.
										int cnt = oPn.Count;
										oPn.Add(new Point(cnt,pl_x1,pl_y1,pl_z1));
									}
									z_sw = 0;
								}
							}else if(ent_ln == 1){//線分で座標正常
								// A LINE needs both endpoints and is kept only if both lie inside
								// the box; an endpoint without its 30 or 31 code gets z = 0.
								if(n10 != 0 && n20 != 0 && n11 != 0 && n21 != 0){
									ent_ln = 0;
									n10 = 0;
									n20 = 0;
									n11 = 0;
									n21 = 0;
									if(x_x1 <= pl_x1 && x_x2 >= pl_x1 && y_y1 <= pl_y1 && y_y2 >= pl_y1
										&& x_x1 <= pl_x2 && x_x2 >= pl_x2 && y_y1 <= pl_y2 && y_y2 >= pl_y2){
										if(z_sw > 0 && z_sw2 > 0){//高さあり
											int cnt = oPn.Count;
											oPn.Add(new Point(cnt,pl_x1,pl_y1,pl_z1));
											oPn.Add(new Point(cnt+1,pl_x2,pl_y2,pl_z2));
											oLn.Add(new SLine(cnt, cnt+1));
										}else if(z_sw > 0){//線分1点目のみ高さあり
											int cnt = oPn.Count;
											oPn.Add(new Point(cnt,pl_x1,pl_y1,pl_z1));
											oPn.Add(new Point(cnt+1,pl_x2,pl_y2,0));
											oLn.Add(new SLine(cnt, cnt+1));
										}else if(z_sw2 > 0){//線分2点目のみ高さあり
											int cnt = oPn.Count;
											oPn.Add(new Point(cnt,pl_x1,pl_y1,0));
											oPn.Add(new Point(cnt+1,pl_x2,pl_y2,pl_z2));
											oLn.Add(new SLine(cnt, cnt+1));
										}else{//高さなし
											int cnt = oPn.Count;
											oPn.Add(new Point(cnt,pl_x1,pl_y1,0));
											oPn.Add(new Point(cnt+1,pl_x2,pl_y2,0));
											oLn.Add(new SLine(cnt, cnt+1));
										}
									}
									z_sw = 0;
									z_sw2 = 0;
								}
							}else if(ent_lw == 1){//lwpolyline
								// The first vertex inside the box becomes p_first and count; a
								// vertex outside is dropped, and because p_first stays -1 the next
								// vertex is tried as the first one.
								if(p_first < 0){
									if(n10 != 0 && n20 != 0){
										n10 = 0;
										n20 = 0;
										n900++;
										if(x_x1 <= pl_x1 && x_x2 >= pl_x1 && y_y1 <= pl_y1 && y_y2 >= pl_y1){
											int cnt = oPn.Count;
											// A vertex without its own 30 code takes the polyline
											// elevation z.
											if(z_sw > 0){
												oPn.Add(new Point(cnt,pl_x1,pl_y1,pl_z1));
											}else{
												oPn.Add(new Point(cnt,pl_x1,pl_y1,z));
											}
											p_first = cnt;
											count = cnt;
										}
										z_sw = 0;
									}
								}else if(n10 != 0 && n20 != 0){
									n10 = 0;
									n20 = 0;
									n900++;
									// Reaching the count ends the entity even when this last
									// vertex is outside the box, in which case no closing segment
									// is added.
									if(n900 == c90){//終端
										ent_lw = 0;
									}
									if(x_x1 <= pl_x1 && x_x2 >= pl_x1 && y_y1 <= pl_y1 && y_y2 >= pl_y1){
										int cnt = oPn.Count;
										if(z_sw > 0){
											oPn.Add(new Point(cnt,pl_x1,pl_y1,pl_z1));
										}else{
											oPn.Add(new Point(cnt,pl_x1,pl_y1,z));
										}
										oLn.Add(new SLine(count, cnt));
										count = cnt;
										// On the last vertex a closed polyline gets a segment back
										// to p_first; kept vertices A, B, C give A-B, B-C and
										// finally C-A.
										if(n900 == c90){
											if(c70 == 1){
												oLn.Add(new SLine(count, p_first));
											}
											ent_lw = 0;
											c70 = 0;
											p_first = -1;
										}
									}
									z_sw = 0;
								}
							}else if(ent_pl == 2){//polyline頂点
								// POLYLINE vertices arrive as separate VERTEX entities and follow
								// the same first-vertex and chaining rules, but the end is marked
								// by SEQEND rather than a vertex count.
								if(p_first < 0){
									if(n10 != 0 && n20 != 0){
										n10 = 0;
										n20 = 0;
										if(x_x1 <= pl_x1 && x_x2 >= pl_x1 && y_y1 <= pl_y1 && y_y2 >= pl_y1){
											int cnt = oPn.Count;
											if(z_sw > 0){
												oPn.Add(new Point(cnt,pl_x1,pl_y1,pl_z1));
											}else{
												oPn.Add(new Point(cnt,pl_x1,pl_y1,z));
											}
											p_first = cnt;
											count = cnt;
										}
										z_sw = 0;
									}
								}else if(n10 != 0 && n20 != 0){
									n10 = 0;
									n20 = 0;
									if(x_x1 <= pl_x1 && x_x2 >= pl_x1 && y_y1 <= pl_y1 && y_y2 >= pl_y1){
										int cnt = oPn.Count;
										if(z_sw > 0){
											oPn.Add(new Point(cnt,pl_x1,pl_y1,pl_z1));
										}else{
											oPn.Add(new Point(cnt,pl_x1,pl_y1,z));
										}
										oLn.Add(new SLine(count, cnt));
										count = cnt;
									}
									z_sw = 0;
								}
							}else if(ent_pl == 3){//polyline終了
								// If no vertex of this POLYLINE lay inside the extents, p_first is
								// still -1 and there is nothing to close.
								if(c70 == 1 && p_first >= 0){
									// The closing segment runs from the last kept vertex back to
									// the first kept one.
									oLn.Add(new SLine(count, p_first));
								}
								ent_pl = 0;
								c70 = 0;
								p_first = -1;
							}
						}

						//一行読込開始
						if(ent_pt == 1 || ent_ln == 1 || ent_lw == 1 || ent_pl == 2){
							// The flush above has already stored the previous vertex before pl_x1
							// is overwritten; n10 and n20 mark arrival for the next flush, and
							// continue skips the entity-start checks below.
							if(DBF == 10){
								pl_x1 = val;
								n10 = 1;
								continue;
							}
							if(DBF == 20){
								pl_y1 = val;
								n20 = 1;
								continue;
							}
							// z_sw records that a height was given, so a flush can choose between
							// pl_z1 and the elevation z.
							if(DBF == 30){
								pl_z1 = val;
								z_sw = 1;
								if(ent_pl == 1){
									z = val;
								}
								continue;
							}
						}
						// The second endpoint of a LINE uses codes 11, 21 and 31 with its own
						// flags.
						if(ent_ln == 1){
							if(DBF == 11){
								pl_x2 = val;
								n11 = 1;
								continue;
							}
							if(DBF == 21){
								pl_y2 = val;
								n21 = 1;
								continue;
							}
							if(DBF == 31){
								pl_z2 = val;
								z_sw2 = 1;
								continue;
							}
						}
						if(ent_lw == 1){
							// Code 38 applies to every later vertex of this LWPOLYLINE that lacks
							// its own 30.
							if(DBF == 38){//lwp高さ
								z = val;
								continue;
							}
							// Only bit 1 of code 70 is tested; a value of 129 gives 129 & 1 = 1,
							// so the polyline is closed.
							if(DBF == 70){//lwp閉
								if((val2 & 1) == 1){
									c70 = 1;
								}
								continue;
							}
							// c90 is the vertex count; n900 restarts so the vertex that reaches it
							// ends the entity.
							if(DBF == 90){//lwp個数
								c90 = val2;
								n900 = 0;
								continue;
							}
						}
						// In the POLYLINE header, 30 gives the elevation used by vertices without
						// their own height, and bit 1 of 70 marks it closed.
						if(ent_pl == 1){
							if(DBF == 30){//polyline高さ
								z = val;
								continue;
							}
							if(DBF == 70){//polyline閉
								if((val2 & 1) == 1){
									c70 = 1;
								}
								continue;
							}
						}
						if(DBF == 0){
							if(opcode == "POINT"){//読み込み始め
								ent_pt = 1;
							}else if(opcode == "LINE"){
								ent_ln = 1;
							}else if(opcode == "LWPOLYLINE"){
								// Closure and first vertex are reset so values from the previous
								// polyline do not carry over.
								ent_lw = 1;
								c70 = 0;
								p_first = -1;
							}else if(opcode == "POLYLINE"){
								ent_pl = 1;
								c70 = 0;
								p_first = -1;
							}else{
								// A VERTEX inside a polyline keeps the polyline state; continue
								// skips the reset below so its coordinates feed the ent_pl == 2
								// branch.
								if((ent_pl == 1 || ent_pl == 2) && opcode == "VERTEX"){
									ent_pl = 2;
									continue;
								}
								if(ent_pl == 2 && opcode == "SEQEND"){
									// SEQEND has already flushed the last vertex through the
									// ent_pl == 2 branch; state 3 makes the next code 0 close the
									// loop and reset.
									ent_pl = 3;
								}else{
									if(opcode == "EOF"){
										break;
									}
									// Any other code 0, such as an unsupported entity or a section
									// end, clears all per-entity state so its coordinates are
									// ignored.
									count = -1;
									pl_x1 = 0;
									pl_y1 = 0;
									pl_z1 = 0;
									pl_x2 = 0;
									pl_y2 = 0;
									pl_z2 = 0;
									z = 0;
									ent_pt = 0;
									ent_ln = 0;
									ent_lw = 0;
									ent_pl = 0;
									n10 = 0;
									n20 = 0;
									z_sw = 0;
									n11 = 0;
									n21 = 0;
									z_sw2 = 0;
								}
							}
						}
					}
					read.Close();

					ZahyoTextBox.Text = "100 %";
					this.Refresh();
					Application.DoEvents();
				}
			}catch(Exception e){
				MessageDisp(e.Message);
				CancelButton.Visible = false;
				return(false);
			}
			CancelButton.Visible = false;

			// The box test above used file units; here every stored coordinate is divided by 1000,
			// so 12500 becomes 12.5.
			if(jkn.DXFmmSW == 1){//mm to m
				for(int i =0; i < oPn.Count; i++){
					oPn[i].x /= 1000;
					oPn[i].y /= 1000;
					oPn[i].z /= 1000;
				}
			}

			// The import succeeds only if PointRange finds at least two points.
			return PointRange();

		}

		//点の範囲と有効高さ・グラデーション範囲の設定（DXF、CSV、テスト点に共通）
		public bool PointRange()
		{
			// With fewer than two points jkn is left unchanged and false is returned.
			if(oPn.Count < 2){return(false);}
			// Min and max start at the first point and widen over the rest, giving Px1/Px2,
			// Py1/Py2 and Pz1/Pz2 as the minimum and maximum of x, y and z.
			jkn.Px1 = oPn[0].x;
			jkn.Px2 = oPn[0].x;
			jkn.Py1 = oPn[0].y;
			jkn.Py2 = oPn[0].y;
			jkn.Pz1 = oPn[0].z;
			jkn.Pz2 = oPn[0].z;
			for(int i =1; i < oPn.Count; i++){
				if(jkn.Px1 > oPn[i].x){jkn.Px1 = oPn[i].x;}
				if(jkn.Px2 < oPn[i].x){jkn.Px2 = oPn[i].x;}
				if(jkn.Py1 > oPn[i].y){jkn.Py1 = oPn[i].y;}
				if(jkn.Py2 < oPn[i].y){jkn.Py2 = oPn[i].y;}
				if(jkn.Pz1 > oPn[i].z){jkn.Pz1 = oPn[i].z;}
				if(jkn.Pz2 < oPn[i].z){jkn.Pz2 = oPn[i].z;}
			}

			// Uz1 is at least 0.001 and Uz2 at least Uz1 + 1; heights -2 to 0.5 give 0.001 and
			// 1.001, heights 10 to 25 give 10 and 25.001.
			if(jkn.Pz1 < 0.001){jkn.Uz1 = 0.001;
			}else{jkn.Uz1 = jkn.Pz1;}
			if(jkn.Pz2 < jkn.Uz1 + 1.0){jkn.Uz2 = jkn.Uz1 + 1.0;
			}else{jkn.Uz2 = jkn.Pz2 + 0.001;}

			// Gz1 and Gz2 round outward to whole numbers with half a unit of margin: 10.3 and 25.2
			// give 9 and 26.
			jkn.Gz1 = System.Math.Floor(jkn.Pz1 - 0.5);
			jkn.Gz2 = System.Math.Ceiling(jkn.Pz2 + 0.5);

			return(true);
		}

		/// <summary>
		/// Reads one group pair: the code line, then the value line. Values are parsed as numbers
		/// only for codes 10 to 39 and as integers only for 70 and 90; other pairs leave Value and
		/// IntValue at zero. A non-numeric code line throws and ends the read.
		/// </summary>
		public int GetDXF(StreamReader sr, ref string Line, ref double Value, ref int IntValue)
		{
			int code;
			// Convert.ToInt32 accepts the surrounding spaces of right-aligned group codes.
			code = Convert.ToInt32(sr.ReadLine());
			Line = sr.ReadLine();

			if(code >= 10 && code <= 39)
			{
				Value = Convert.ToDouble(Line);
			}
			else
			{
				Value = 0.0;
			}
			// Only codes 70 and 90 are read as integers, which the flag and count handling in
			// DXFRead relies on.
			if(code == 70 || code == 90)
			{
				IntValue = Convert.ToInt32(Line);
			}
			else
			{
				IntValue = 0;
			}
			return(code);
		}

		/// <summary>
		/// Restores the state saved by WkFWrite: a first pass counts lines for progress, a second
		/// parses sections in the order they were written, and a missing entry, short line or bad
		/// number ends in the catch with false.
		/// </summary>
		public bool WkFRead(string openFileName)
		{
			//開く
			CancelButton.Visible = true;
			CancelSwitch = 0;

			ZahyoTextBox.Text = "準備中です";
			this.Refresh();
			Application.DoEvents();

			oPn.Clear();

			string[] cell;

			int i, cnt, i_iMax, n;

			try{
				Encoding enc = Encoding.GetEncoding("Shift_JIS");
				using(FileStream fs = new FileStream(openFileName, FileMode.Open, FileAccess.Read))
				using(ZipArchive archive = new ZipArchive(fs, ZipArchiveMode.Read))
				{
					// GetEntry returns null when the entry is absent, which surfaces as an
					// exception at Open and is reported through MessageDisp.
					ZipArchiveEntry entry = archive.GetEntry("workVP4data.txt");

					//件数確認
					cnt = 0;
					// The entry is opened twice; each Open gives a new stream from the start, so
					// this counting pass does not disturb the parsing pass.
					using(StreamReader sr = new StreamReader(entry.Open(), enc))
					{
						while(sr.Peek() >= 0)
						{
							sr.ReadLine();
							cnt++;
							Application.DoEvents();
							if(CancelSwitch == 1){
								sr.Close();
								ZahyoTextBox.Text = "中止しました";
								CancelButton.Visible = false;
								return(false);
							}
						}
						sr.Close();
					}

					i=0;

					//読込
					using(StreamReader read = new StreamReader(entry.Open(), enc))
					{
						//条件読込
						cell = read.ReadLine().Split(',');//条件
						cell = read.ReadLine().Split(',');

						// i counts lines read and is compared with cnt/100 + 1 in the same way as
						// in DXFRead to show a percentage.
						i_iMax = cnt/100 + 1;

						jkn.Px1 = Convert.ToDouble(cell[0]);
						jkn.Py1 = Convert.ToDouble(cell[1]);
						jkn.Pz1 = Convert.ToDouble(cell[2]);
						jkn.Uz1 = Convert.ToDouble(cell[3]);
						jkn.Gz1 = Convert.ToDouble(cell[4]);
						cell = read.ReadLine().Split(',');
						jkn.Px2 = Convert.ToDouble(cell[0]);
						jkn.Py2 = Convert.ToDouble(cell[1]);
						jkn.Pz2 = Convert.ToDouble(cell[2]);
						jkn.Uz2 = Convert.ToDouble(cell[3]);
						jkn.Gz2 = Convert.ToDouble(cell[4]);

						cell = read.ReadLine().Split(',');
						jkn.PDispSW = Convert.ToInt32(cell[0]);
						jkn.LDispSW = Convert.ToInt32(cell[1]);
						jkn.SDispSW = Convert.ToInt32(cell[2]);
						jkn.KDispSW = Convert.ToInt32(cell[3]);

						cell = read.ReadLine().Split(',');
						jkn.SlineSW = Convert.ToInt32(cell[0]);
						jkn.NearSW = Convert.ToInt32(cell[1]);
						jkn.NearDist = Convert.ToDouble(cell[2]);
						jkn.SlineKB = Convert.ToInt32(cell[3]);
						cell = read.ReadLine().Split(',');
						jkn.Ksx = Convert.ToDouble(cell[0]);
						jkn.Ksy = Convert.ToDouble(cell[1]);
						jkn.Knx = Convert.ToInt32(cell[2]);
						jkn.Kny = Convert.ToInt32(cell[3]);
						jkn.Kdx = Convert.ToDouble(cell[4]);
						jkn.Kdy = Convert.ToDouble(cell[5]);
						jkn.Krt = Convert.ToDouble(cell[6]);
						cell = read.ReadLine().Split(',');
						jkn.Ki = Convert.ToInt32(cell[0]);
						jkn.Kj = Convert.ToInt32(cell[1]);
						jkn.KDs = Convert.ToInt32(cell[2]);
						jkn.KZh = Convert.ToInt32(cell[3]);
						jkn.keta_k = Convert.ToInt32(cell[4]);

						cell = read.ReadLine().Split(',');//グリッド
						jkn.GridType = Convert.ToInt32(cell[0]);
						jkn.GridDist = Convert.ToDouble(cell[1]);

						cell = read.ReadLine().Split(',');//拡張など
						jkn.DXFextSW = Convert.ToInt32(cell[0]);
						jkn.DXFentSW = Convert.ToInt32(cell[1]);
						jkn.DXFmmSW = Convert.ToInt32(cell[2]);
						jkn.CSVtypeSW = Convert.ToInt32(cell[3]);

						i = i + 8;

						cell = read.ReadLine().Split(',');//見出し

						cell = read.ReadLine().Split(',');//点の個数
						n = Convert.ToInt32(cell[0]);
						i = i + 2;

						oPn.Clear();
						//点5属性入力
						for(int j =0; j<n; j++){
							cell = read.ReadLine().Split(',');

							// The stored number num is kept in the Point, while sw is set through
							// oPn[j]; that works because oPn was just cleared, so j is the new
							// point's index.
							int num = Convert.ToInt32(cell[0]);
							double xx = Convert.ToDouble(cell[1]);
							double yy = Convert.ToDouble(cell[2]);
							double zz = Convert.ToDouble(cell[3]); 
							int sw = Convert.ToInt32(cell[4]);
							oPn.Add(new Point(num,xx,yy,zz));
							oPn[j].sw = sw;
							i++;
							if(i%i_iMax == i_iMax -1){
								ZahyoTextBox.Text = (i/i_iMax).ToString()+" %";
								this.Refresh();
								Application.DoEvents();
								// Cancelling clears all seven collections, including tLn and jTr,
								// so no partly loaded state remains.
								if(CancelSwitch == 1){
									read.Close();
									oPn.Clear();
									sPn.Clear();
									oLn.Clear();
									sLn.Clear();
									sTr.Clear();
									tLn.Clear();
									jTr.Clear();
									ZahyoTextBox.Text = "中止しました";
									CancelButton.Visible = false;
									return(false);
								}
							}
						}

						//点属性細分化
						cell = read.ReadLine().Split(',');//見出し
						// sPn uses the same five-field layout as oPn.
						cell = read.ReadLine().Split(',');//点の個数
						n = Convert.ToInt32(cell[0]);
						i = i + 2;

						sPn.Clear();
						//点5属性入力
						for(int j =0; j<n; j++){
							cell = read.ReadLine().Split(',');

							int num = Convert.ToInt32(cell[0]);
							double xx = Convert.ToDouble(cell[1]);
							double yy = Convert.ToDouble(cell[2]);
							double zz = Convert.ToDouble(cell[3]); 
							int sw = Convert.ToInt32(cell[4]);
							sPn.Add(new Point(num,xx,yy,zz));
							sPn[j].sw = sw;
							i++;
							if(i%i_iMax == i_iMax -1){
								ZahyoTextBox.Text = (i/i_iMax).ToString()+" %";
								this.Refresh();
								Application.DoEvents();
								if(CancelSwitch == 1){
									read.Close();
									oPn.Clear();
									sPn.Clear();
									oLn.Clear();
									sLn.Clear();
									sTr.Clear();
									tLn.Clear();
									jTr.Clear();
									ZahyoTextBox.Text = "中止しました";
									CancelButton.Visible = false;
									return(false);
								}
							}
						}

						//線分読込
						cell = read.ReadLine().Split(',');
						// Each segment line holds two point indices.
						cell = read.ReadLine().Split(',');
						n = Convert.ToInt32(cell[0]);
						i = i + 2;

						oLn.Clear();
						for(int j =0; j<n; j++){
							cell = read.ReadLine().Split(',');
							int p1 = Convert.ToInt32(cell[0]);
							int p2 = Convert.ToInt32(cell[1]);
							oLn.Add(new SLine(p1,p2));
							i++;
							if(i%i_iMax == i_iMax -1){
								ZahyoTextBox.Text = (i/i_iMax).ToString()+" %";
								this.Refresh();
								Application.DoEvents();
								if(CancelSwitch == 1){
									read.Close();
									oPn.Clear();
									sPn.Clear();
									oLn.Clear();
									sLn.Clear();
									sTr.Clear();
									tLn.Clear();
									jTr.Clear();
									ZahyoTextBox.Text = "中止しました";
									CancelButton.Visible = false;
									return(false);
								}
							}
						}

						//線分細分化読込
						cell = read.ReadLine().Split(',');
						cell = read.ReadLine().Split(',');
						n = Convert.ToInt32(cell[0]);
						i = i + 2;

						sLn.Clear();
						for(int j =0; j<n; j++){
							cell = read.ReadLine().Split(',');
							int p1 = Convert.ToInt32(cell[0]);
							int p2 = Convert.ToInt32(cell[1]);
							sLn.Add(new SLine(p1,p2));
							i++;
							if(i%i_iMax == i_iMax -1){
								ZahyoTextBox.Text = (i/i_iMax).ToString()+" %";
								this.Refresh();
								Application.DoEvents();
								if(CancelSwitch == 1){
									read.Close();
									oPn.Clear();
									sPn.Clear();
									oLn.Clear();
									sLn.Clear();
									sTr.Clear();
									tLn.Clear();
									jTr.Clear();
									ZahyoTextBox.Text = "中止しました";
									CancelButton.Visible = false;
									return(false);
								}
							}
						}

						//三角形読込
						cell = read.ReadLine().Split(',');
						// tLn and jTr are not stored in the file; they are cleared before the
						// triangles are read.
						cell = read.ReadLine().Split(',');
						n = Convert.ToInt32(cell[0]);
						i = i + 2;

						sTr.Clear();
						tLn.Clear();//20150209追加
						jTr.Clear();//20150209追加
						for(int j =0; j<n; j++){
							cell = read.ReadLine().Split(',');
							int p1 = Convert.ToInt32(cell[0]);
							int p2 = Convert.ToInt32(cell[1]);
							int p3 = Convert.ToInt32(cell[2]);
							sTr.Add(new STri(p1,p2,p3));
							// Rows with a negative p1 are still added, keeping j equal to the sTr
							// index, but get no OuterCircle, put_ln3 or put_trJ call and no
							// progress step; the other rows index sPn, so sPn must already be
							// loaded.
							if(p1 >= 0){
								sTr[j].OuterCircle(sPn[p1], sPn[p2], sPn[p3]);
								put_ln3(p1,p2,p3,j);//20150209追加
								put_trJ(sTr[j].jp.x, j);//20150209追加
								i++;
								if(i%i_iMax == i_iMax -1){
									ZahyoTextBox.Text = (i/i_iMax).ToString()+" %";
									this.Refresh();
									Application.DoEvents();
									if(CancelSwitch == 1){
										read.Close();
										oPn.Clear();
										sPn.Clear();
										oLn.Clear();
										sLn.Clear();
										sTr.Clear();
										tLn.Clear();
										jTr.Clear();
										ZahyoTextBox.Text = "中止しました";
										CancelButton.Visible = false;
										return(false);
									}
								}
							}
						}

						read.Close();
					}
				}
				ZahyoTextBox.Text = "100 %";
				this.Refresh();
				Application.DoEvents();

			}catch(Exception e){
				MessageDisp(e.Message);
				CancelButton.Visible = false;
				return(false);
			}
			CancelButton.Visible = false;
			return true;
		}

		/// <summary>
		/// Writes the layout WkFRead expects; FileMode.Create replaces an existing file, and
		/// disposing writer, archive and stream in nested order completes the zip. No cancel check
		/// is made here.
		/// </summary>
		public bool WkFWrite(string saveFileName)
		{
			//保存
			ZahyoTextBox.Text = "準備中です";
			this.Refresh();
			Application.DoEvents();

			// disp_n is the expected line count, 18 fixed heading, setting and count lines plus
			// one line per item; 10,000 items give disp_n 10018 and i_iMax 101.
			int disp_n = 18 + oPn.Count + sPn.Count + oLn.Count + sLn.Count + sTr.Count;
			int i=0;
			int i_iMax = disp_n/100 + 1;

			try{
				Encoding enc = Encoding.GetEncoding("Shift_JIS");
				using(FileStream fs = new FileStream(saveFileName, FileMode.Create))
				using(ZipArchive archive = new ZipArchive(fs, ZipArchiveMode.Create))
				using(StreamWriter sw = new StreamWriter(
					archive.CreateEntry("workVP4data.txt", CompressionLevel.Optimal).Open(), enc))
				{

					//条件
					sw.WriteLine("条件(jkn)");
					// Each setting line ends with a comma, and its field order must match the
					// indices WkFRead uses.
					sw.WriteLine("{0},{1},{2},{3},{4},",
						jkn.Px1, jkn.Py1, jkn.Pz1, jkn.Uz1, jkn.Gz1);
					sw.WriteLine("{0},{1},{2},{3},{4},",
						jkn.Px2, jkn.Py2, jkn.Pz2, jkn.Uz2, jkn.Gz2);
					sw.WriteLine("{0},{1},{2},{3},",
						jkn.PDispSW, jkn.LDispSW, jkn.SDispSW, jkn.KDispSW);

					sw.WriteLine("{0},{1},{2},{3},",
						jkn.SlineSW, jkn.NearSW, jkn.NearDist, jkn.SlineKB);
					sw.WriteLine("{0},{1},{2},{3},{4},{5},{6},",
						jkn.Ksx, jkn.Ksy, jkn.Knx, jkn.Kny, jkn.Kdx, jkn.Kdy, jkn.Krt);
					sw.WriteLine("{0},{1},{2},{3},{4},",
						jkn.Ki, jkn.Kj, jkn.KDs, jkn.KZh, jkn.keta_k);

					sw.WriteLine("{0},{1},", jkn.GridType, jkn.GridDist);//20141014格子種追加

					sw.WriteLine("{0},{1},{2},{3},", jkn.DXFextSW, jkn.DXFentSW, jkn.DXFmmSW, jkn.CSVtypeSW);

					i = i + 8;

					//点
					sw.WriteLine("点(oPn)");
					// Each section is a heading, a count line, then one line per item; WkFRead
					// relies on the count to know how many lines follow.
					sw.WriteLine("{0},", oPn.Count);
					i = i + 2;

					for(int j = 0; j < oPn.Count; j++)
					{
						sw.WriteLine("{0},{1},{2},{3},{4},",
							oPn[j].n, oPn[j].x, oPn[j].y, oPn[j].z,oPn[j].sw);
						i++;
						if(i%i_iMax == i_iMax -1){
							ZahyoTextBox.Text = (i/i_iMax).ToString()+" %";
							this.Refresh();
							Application.DoEvents();
						}
					}

					//サブ点
					sw.WriteLine("点(sPn)");
					sw.WriteLine("{0},", sPn.Count);
					i = i + 2;

					for(int j = 0; j < sPn.Count; j++)
					{
						sw.WriteLine("{0},{1},{2},{3},{4},",
							sPn[j].n, sPn[j].x, sPn[j].y, sPn[j].z,sPn[j].sw);
						i++;
						if(i%i_iMax == i_iMax -1){
							ZahyoTextBox.Text = (i/i_iMax).ToString()+" %";
							this.Refresh();
							Application.DoEvents();
						}
					}

					//線分（元）
					sw.WriteLine("制約線分(oLn)");
					sw.WriteLine("{0},", oLn.Count);
					i= i + 2;

					for(int j = 0; j < oLn.Count; j++)
					{
						sw.WriteLine("{0},{1},",
							oLn[j].p1, oLn[j].p2);
						i++;
						if(i%i_iMax == i_iMax -1){
							ZahyoTextBox.Text = (i/i_iMax).ToString()+" %";
							this.Refresh();
							Application.DoEvents();
						}
					}

					//線分（分割）
					sw.WriteLine("制約線分(sLn)");
					sw.WriteLine("{0},", sLn.Count);
					i = i + 2;

					for(int j = 0; j < sLn.Count; j++)
					{
						sw.WriteLine("{0},{1},",
							sLn[j].p1, sLn[j].p2);
						i++;
						if(i%i_iMax == i_iMax -1){
							ZahyoTextBox.Text = (i/i_iMax).ToString()+" %";
							this.Refresh();
							Application.DoEvents();
						}
					}

					//三角形
					sw.WriteLine("三斜(sTr)");
					sw.WriteLine("{0},", sTr.Count);
					i = i + 2;

					for(int j = 0; j < sTr.Count; j++)
					{
						// Only the three point indices are saved; WkFRead calls OuterCircle,
						// put_ln3 and put_trJ again on load.
						sw.WriteLine("{0},{1},{2},",
							sTr[j].p1, sTr[j].p2, sTr[j].p3);
						i++;
						if(i%i_iMax == i_iMax -1){
							ZahyoTextBox.Text = (i/i_iMax).ToString()+" %";
							this.Refresh();
							Application.DoEvents();
						}
					}

					sw.Close();
				}
				ZahyoTextBox.Text = "100 %";
				this.Refresh();
				Application.DoEvents();

			}catch(Exception e){
				MessageDisp(e.Message);
				return(false);
			}
			return(true);
		}

		/// <summary>
		/// Resets env: paths to the application's startup folder, names empty, modes and counters
		/// zero; upath must have at least five slots. Always returns true.
		/// </summary>
		public bool EnvInit()
		{
			env.vdtch = 0;
			env.mstch = 0;
			env.vpath = Application.StartupPath;
			env.ipath = env.vpath;
			env.iname = "";
			env.dpath = env.vpath;
			env.dname = "";
			env.cpath = env.vpath;
			env.cname = "";
			env.fpath = env.vpath;
			env.fname = "";
			env.edit_mode = 0;
			env.mouse_mode = 0;
			env.msx = 0;//201402追記
			env.msy = 0;//201402追記
			env.mex = 0;//201406追記;
			env.mey = 0;//201406追記;
			env.venv_type = 0;
			env.upath[0] = "";
			env.upath[1] = "";
			env.upath[2] = "";
			env.upath[3] = "";//201910追記;
			env.upath[4] = "";//201910追記;

			return(true);

		}

		/// <summary>
		/// Resets vol to fixed defaults, with empty paths and zero values except GDs 1, Kd_I and
		/// Kd_J 0.5, keta_v 4 and B_i and B_j 120; always returns true.
		/// </summary>
		public bool VolInit()
		{
			vol.Ppath = "";
			vol.PDs = 0;
			vol.Gpath = "";
			vol.GDs = 1;
			vol.Kpath = "";
			vol.Bpath = "";
			vol.Kd_I = 0.5;
			vol.Kd_J = 0.5;
			vol.KZh = 0;
			vol.Ksx = 0.0;
			vol.Ksy = 0.0;
			vol.vol_switch = 0;
			vol.keta_v = 4;
			vol.B_i = 120;
			vol.B_j = 120;
			vol.Bv = 0.0;
			vol.Cv = 0.0;

			return(true);

		}

}//クラスここまで
}//名前空間ここまで
