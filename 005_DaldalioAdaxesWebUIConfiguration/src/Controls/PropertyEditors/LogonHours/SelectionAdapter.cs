/*
 * Drives a 24 by 7 hour grid in which each cell is a Panel whose Tag holds its bit index (row
 * times 24 plus column), and the caller's BitArray holds one permitted-or-denied bit per cell.
 * Mouse drags, the day and hour buttons and the all button set a rectangular selection, kept as a
 * start and a stop bit index. ChangeSelectionBox repaints the affected cells, and
 * UpdateExternalControls sets the radios and the description label. Clicking a radio writes its
 * state into every selected bit and repaints those cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using TableLayoutPanel = System.Windows.Forms.TableLayoutPanel;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.LogonHours
{
	internal class SelectionAdapter
	{
		/// <summary>
		/// The adapter keeps references to every control passed in and writes states straight into
		/// localBits, so the caller sees edits in that same BitArray with no copy back.
		/// </summary>
		public SelectionAdapter( ControlData dataArg,
			BitArray localBitsArg,
			TableLayoutPanel layoutArg,
			RadioButton permittedRadioArg,
			RadioButton deniedRadioArg,
			Label selectionDescriptionLabelArg,
			Button allButtonArg,
			Panel[] panelsArg,
			Button[] dayButtonsArg,
			Button[] hourButtonsArg )
		{
			data = dataArg;
			localBits = localBitsArg;
			layout = layoutArg;
			permittedRadio = permittedRadioArg;
			deniedRadio = deniedRadioArg;
			selectionDescriptionLabel = selectionDescriptionLabelArg;
			allButton = allButtonArg;
			panels = panelsArg;
			dayButtons = dayButtonsArg;
			hourButtons = hourButtonsArg;

			startStopIndex = Daldalio.Adaxes.Web.UI.Configuration.Utils.Tuple.Create( 0,
				0 );

			PropertyInfo doubleBufferPropertyInfo = null;
			MethodInfo setStyleMethodInfo = null;
			// DoubleBuffered and SetStyle are protected on Control, so they are reached through
			// reflection on the layout's base type. The property is set on the layout here, and
			// both are reused for each cell in TuneStyles; if there is no base type, both stay
			// null and TuneStyles skips them.
			Type type = layout.GetType().BaseType;
			if ( type != null )
			{
				doubleBufferPropertyInfo = type.GetProperty( "DoubleBuffered",
					BindingFlags.Instance |
					BindingFlags.NonPublic );
				doubleBufferPropertyInfo.SetValue( layout,
					true,
					null );

				setStyleMethodInfo = type.GetMethod( "SetStyle",
					BindingFlags.Instance |
					BindingFlags.NonPublic );
			}

			allButton.Click += ( s,
				e ) =>
			{
				// Bits 0 to 167 span from row 0 column 0 to row 6 column 23, so this rectangle
				// covers the whole grid.
				SelectRange( 0,
					168 - 1 );
			};

			for ( int hourIndex = 0;
				hourIndex < hourButtons.Length;
				hourIndex++ )
			{
				Button panel = hourButtons[hourIndex];
				// The index is copied on each iteration so that each handler captures its own
				// index rather than the shared loop variable.
				int tuneHourIndex = hourIndex;

				panel.Click += ( s,
					e ) =>
				{
					SelectCol( tuneHourIndex );
				};
			}

			for ( int dayIndex = 0;
				dayIndex < dayButtons.Length;
				dayIndex++ )
			{
				Button panel = dayButtons[dayIndex];
				int tuneDayIndex = dayIndex;

				panel.Click += ( s,
					e ) =>
				{
					SelectRow( tuneDayIndex );
				};
			}

			foreach ( Panel panel in panels )
			{
				TuneStyles( panel,
					doubleBufferPropertyInfo,
					setStyleMethodInfo );

				panel.Paint += PanelOnPaint;

				panel.MouseDown += PanelOnMouseDown;
				panel.MouseUp += PanelOnMouseUp;
				panel.MouseMove += PanelOnMouseMove;
			}

			permittedRadio.Click += PermitSelectedBits;
			deniedRadio.Click += DenySelectedBits;

			// startStopIndex already holds (0, 0), so this call returns at its unchanged-range
			// check without repainting; UpdateExternalControls then fills the radios and the label
			// for cell 0.
			ChangeSelectionBox( 0,
				0 );
			UpdateExternalControls();
		}

		private void TuneStyles( Panel panel,
			PropertyInfo pi,
			MethodInfo mi )
		{
			// In a remote desktop session, double buffering and the transparency and buffer styles
			// are skipped, and only the basic opaque user-paint styles are set.
			bool checkComposited = !SystemInformation.TerminalServerSession;
			if ( checkComposited &&
				( pi != null ) )
			{
				pi.SetValue( panel,
					true,
					null );
			}

			if ( mi == null )
			{
				return;
			}

			ControlStyles styles =
				ControlStyles.ContainerControl |
				ControlStyles.UserPaint |
				ControlStyles.Opaque |
				ControlStyles.ResizeRedraw |
				ControlStyles.AllPaintingInWmPaint;

			if ( checkComposited )
			{
				styles |= ControlStyles.SupportsTransparentBackColor |
					ControlStyles.DoubleBuffer |
					ControlStyles.OptimizedDoubleBuffer;
			}
			mi.Invoke( panel,
				new object[]
				{
					styles,
					true
				} );

			mi.Invoke( panel,
				new object[]
				{
					ControlStyles.UseTextForAccessibility,
					false
				} );
		}

		private void InvalidateIndexes( List<int> indexes )
		{
			// Null or empty lists do nothing; otherwise each listed cell is queued for repaint
			// with Invalidate(false) while the layout is suspended.
			if ( indexes == null )
			{
				return;
			}

			if ( indexes.Count < 1 )
			{
				return;
			}

			layout.SuspendLayout();

			indexes.ForEach( i =>
			{
				panels[i].Invalidate( false );
			} );

			layout.ResumeLayout( false );
		}

		internal void ChangeSelectionBox( int start,
			int stop )
		{
			// The new range is stored before the check, so a reversed pair such as (5, 3) after
			// (3, 5) is kept without any repaint, since both describe the same rectangle.
			var old = startStopIndex;
			startStopIndex = Daldalio.Adaxes.Web.UI.Configuration.Utils.Tuple.Create( start,
				stop );

			// if the bit range not change
			if ( ( ( old.Item1 == startStopIndex.Item1 ) &&
				( old.Item2 == startStopIndex.Item2 ) ) ||
				// also if the bit indexes from the old range same but from the reverse side
				( ( old.Item1 == startStopIndex.Item2 ) &&
				( old.Item2 == startStopIndex.Item1 ) ) )
			{
				return;
			}

			// The edge cells of the old box must repaint to lose their black lines, and every cell
			// of the new rectangle repaints to draw its own; Refresh paints immediately instead of
			// queueing.
			var prevEdges = GetSelectedBoxBitIndexes( old.Item1,
				old.Item2 );
			var selected = GetSelectedBitIndexes( start,
				stop );

			prevEdges = prevEdges.Union( selected ).Distinct().ToList();

			layout.SuspendLayout();

			prevEdges.ForEach( i =>
			{
				panels[i].Refresh();
			} );

			layout.ResumeLayout( false );
		}

		private void DenySelectedBits( object sender,
			EventArgs eventArgs )
		{
			permittedRadio.Checked = false;
			deniedRadio.Checked = true;

			// Writes false into every bit of the current rectangle; for (26, 75), those are bits
			// 26, 27, 50, 51, 74 and 75.
			var tuple = startStopIndex;
			int minIndex = tuple.Item1;
			int maxIndex = tuple.Item2;

			List<int> selected = GetSelectedBitIndexes( minIndex,
				maxIndex );
			selected.ForEach( i =>
			{
				localBits.Set( i,
					false );
			} );

			InvalidateIndexes( selected );
			HandleSelectionChange();
		}

		private void PermitSelectedBits( object sender,
			EventArgs eventArgs )
		{
			permittedRadio.Checked = true;
			deniedRadio.Checked = false;

			var tuple = startStopIndex;
			int minIndex = tuple.Item1;
			int maxIndex = tuple.Item2;

			List<int> selected = GetSelectedBitIndexes( minIndex,
				maxIndex );
			selected.ForEach( i =>
			{
				localBits.Set( i,
					true );
			} );

			InvalidateIndexes( selected );
			HandleSelectionChange();
		}

		private void SelectCol( int colIndex )
		{
			// Column c runs from bit c in row 0 to bit 24 * 6 + c in row 6, so column 3 covers 3
			// to 147.
			int minIndex =
				colIndex;
			int maxIndex =
				HoursInDayCount * ( DaysInWeekCount - 1 ) + colIndex;

			ChangeSelectionBox( minIndex,
				maxIndex );

			HandleSelectionChange();
		}

		private void SelectRow( int rowIndex )
		{
			// Row r covers bits r * 24 to r * 24 + 23, so row 2 covers 48 to 71.
			int minIndex =
				rowIndex * HoursInDayCount;
			int maxIndex =
				minIndex + HoursInDayCount - 1;

			ChangeSelectionBox( minIndex,
				maxIndex );

			HandleSelectionChange();
		}

		private void SelectRange( int startBitIndex,
			int stopBitIndex )
		{
			ChangeSelectionBox( startBitIndex,
				stopBitIndex );

			HandleSelectionChange();
		}

		/// <summary>
		/// Finds the cell under a screen point from the layout's child at that point; it returns
		/// null when there is no layout or when the child is not a Panel.
		/// </summary>
		private Panel TryGetPanel( Point screenPoint )
		{
			if ( layout == null )
			{
				return null;
			}

			Point clientPoint = layout.PointToClient( screenPoint );
			Control cell = layout.GetChildAtPoint( clientPoint );
			Panel panel = ( cell as Panel );
			return panel;
		}

		private void PanelOnMouseMove( object sender,
			MouseEventArgs e )
		{
			// The pointer position is used instead of sender because the panel that received the
			// mouse-down keeps receiving move events while the button is held, even over other
			// cells.
			Panel panel = TryGetPanel( Control.MousePosition );
			if ( panel == null )
			{
				return;
			}

			if ( !( panel.Tag is int ) )
			{
				return;
			}

			int pos = (int)panel.Tag;
			// A move reported without the left button while a drag is active ends the drag at the
			// cell under the pointer, the same as a mouse-up would.
			if ( !e.Button.Has( MouseButtons.Left ) )
			{
				if ( !isActive )
				{
					return;
				}

				isActive = false;

				ChangeSelectionBox( startStopIndex.Item1,
					pos );
				HandleSelectionChange();
				return;
			}

			if ( !isActive )
			{
				return;
			}

			ChangeSelectionBox( startStopIndex.Item1,
				pos );
			HandleSelectionChange();
		}

		private void PanelOnMouseUp( object sender,
			MouseEventArgs e )
		{
			if ( !e.Button.Has( MouseButtons.Left ) )
			{
				return;
			}

			Panel panel = TryGetPanel( Control.MousePosition );
			if ( panel == null )
			{
				return;
			}

			if ( !( panel.Tag is int ) )
			{
				return;
			}

			int pos = (int)panel.Tag;

			// Ends the drag: the anchor in Item1 from the mouse-down stays, and the released cell
			// becomes the stop.
			isActive = false;
			ChangeSelectionBox( startStopIndex.Item1,
				pos );
			HandleSelectionChange();
		}

		private void PanelOnMouseDown( object sender,
			MouseEventArgs e )
		{
			if ( !e.Button.Has( MouseButtons.Left ) )
			{
				return;
			}

			Panel cell = sender as Panel;
			if ( cell == null )
			{
				return;
			}

			if ( !( cell.Tag is int ) )
			{
				return;
			}

			int pos = (int)cell.Tag;

			// Starts a drag with a one-cell selection anchored at the pressed cell; later moves
			// change only the stop index.
			isActive = true;
			ChangeSelectionBox( pos,
				pos );
			HandleSelectionChange();
		}

		private void PanelOnPaint( object sender,
			PaintEventArgs e )
		{
			Panel cell = sender as Panel;
			if ( cell == null )
			{
				return;
			}

			if ( !( cell.Tag is int ) )
			{
				return;
			}

			int bitPositionInData = (int)cell.Tag;

			Graphics graphics = e.Graphics;

			using ( var permittedBrush =
				new SolidBrush( Helper.PermittedColor ) )
			{
				using ( var deniedBrush =
					new SolidBrush( Helper.DeniedColor ) )
				{
					using ( var borderBrush =
						new SolidBrush( Helper.CellBorderColor ) )
					{
						var cellBrush =
							localBits[bitPositionInData] ? permittedBrush : deniedBrush;

						// The whole clip is filled with the border color, then the cell color is
						// drawn from a 1-pixel offset at the clip's size, which leaves a border
						// line along the top and left.
						graphics.FillRegion( borderBrush,
							graphics.Clip );
						RectangleF rect = graphics.ClipBounds;

						const int singleBorderSize = 1;
						rect.Location = new PointF( singleBorderSize,
							singleBorderSize );
						graphics.FillRectangle( cellBrush,
							rect );
					}
				}
			}

			// i is this cell's column and j its row; the selection is normalised to its minimum
			// and maximum rows and columns, so it works from whichever corner the drag started.
			int i = GetCol( bitPositionInData );
			int j = GetRow( bitPositionInData );

			var tuple = startStopIndex;
			int firstSelectedBitIndexInData = tuple.Item1;
			int lastSelectedBitIndexInData = tuple.Item2;

			int firstRowIndex = GetRow( firstSelectedBitIndexInData );
			int lastRowIndex = GetRow( lastSelectedBitIndexInData );

			int minRow = Math.Min( firstRowIndex,
				lastRowIndex );
			int maxRow = Math.Max( firstRowIndex,
				lastRowIndex );

			firstRowIndex = GetCol( firstSelectedBitIndexInData );
			lastRowIndex = GetCol( lastSelectedBitIndexInData );

			int minCol = Math.Min( firstRowIndex,
				lastRowIndex );
			int maxCol = Math.Max( firstRowIndex,
				lastRowIndex );

			if ( ( j < minRow ) ||
				( j > maxRow ) )
			{
				return;
			}

			if ( ( i < minCol ) ||
				( i > maxCol ) )
			{
				return;
			}

			var visibleClip =
				graphics.VisibleClipBounds;
			float width = visibleClip.Width;
			float height = visibleClip.Height;

			using ( Pen pen =
				new Pen( System.Drawing.Color.Black,
					2 ) )
			{
				// Only sides that lie on the rectangle's boundary get a 2-pixel black line, so the
				// cells together draw one outline; a single-cell selection gets all four sides.
				if ( i == minCol )
				{
					graphics.DrawLine( pen,
						1,
						0,
						1,
						height );
				}
				if ( i == maxCol )
				{
					graphics.DrawLine( pen,
						width - 1,
						0,
						width - 1,
						height );
				}
				if ( j == minRow )
				{
					graphics.DrawLine( pen,
						0,
						1,
						width,
						1 );
				}
				if ( j == maxRow )
				{
					graphics.DrawLine( pen,
						0,
						height - 1,
						width,
						height - 1 );
				}
			}
		}

		private void UpdateExternalControls()
		{
			var tuple = startStopIndex;
			
			CheckState checkState =
				GetCheckState( tuple );

			// Indeterminate, which comes from a mixed or out-of-range selection, leaves both
			// radios unchecked.
			permittedRadio.Checked = ( CheckState.Checked == checkState );
			deniedRadio.Checked = ( CheckState.Unchecked == checkState );
			selectionDescriptionLabel.Text = GetTextForSelection();
		}

		private string GetTextForSelection()
		{
			ControlData copyData =
				ControlData.GetCopy( data );

			// Builds a 168-bit mask of the selected cells and copies it into 21 bytes, with bit i
			// going to byte i / 8. Helper.GetUTCHoursBytes combines that mask with data, so the
			// label text comes from the selection mask, not from localBits.
			var selectedBits =
				new BitArray( HoursInDayCount * DaysInWeekCount,
				false );

			var tuple = startStopIndex;
			List<int> selected =
				GetSelectedBitIndexes( tuple.Item1,
				tuple.Item2 );
			selected.ForEach( i =>
			{
				selectedBits.Set( i,
					true );
			} );

			byte[] tuneBits =
				new byte[21];
			selectedBits.CopyTo( tuneBits,
				0 );

			copyData.UtcHoursBytes =
				Helper.GetUTCHoursBytes( data,
					tuneBits );

			string result =
				LogonHoursVisualizer.AsStringWithoutShortcuts( copyData );

			return result;
		}

		private CheckState GetCheckState( Daldalio.Adaxes.Web.UI.Configuration.Utils.Tuple<int, int> tuple )
		{
			int minIndex = tuple.Item1;
			int maxIndex = tuple.Item2;

			// Out-of-range indexes give Indeterminate, and a single cell gives its own bit. A
			// larger rectangle is Checked only when all its bits are set, Unchecked only when none
			// are, and otherwise Indeterminate.
			if ( ( minIndex < 0 ) || ( maxIndex < 0 ) ||
				( minIndex >= localBits.Count ) || ( maxIndex >= localBits.Count ) )
			{
				return CheckState.Indeterminate;
			}

			if ( minIndex == maxIndex )
			{
				return ( !localBits[minIndex] ) ? CheckState.Unchecked : CheckState.Checked;
			}

			var indexes = GetSelectedBitIndexes( minIndex,
				maxIndex );

			bool permitted = indexes.All( i => localBits[i] );
			if ( permitted )
			{
				return CheckState.Checked;
			}

			bool denied = indexes.All( i => !localBits[i] );
			if ( denied )
			{
				return CheckState.Unchecked;
			}

			return CheckState.Indeterminate;
		}

		/// <summary>
		/// Returns only the cells on the rectangle's outline, which are the ones PanelOnPaint draws
		/// lines on. For rows 1 to 3 and columns 2 to 4, bit 51 (row 2, column 3) is skipped and
		/// the other eight are kept; a single row or column is returned whole.
		/// </summary>
		private static List<int> GetSelectedBoxBitIndexes( int startBitIndex,
			int stopBitIndex )
		{
			if ( startBitIndex == stopBitIndex )
			{
				return new List<int>( 1 )
				{
					startBitIndex
				};
			}

			int firstRowIndex = GetRow( startBitIndex );
			int lastRowIndex = GetRow( stopBitIndex );

			int minRow = Math.Min( firstRowIndex,
				lastRowIndex );
			int maxRow = Math.Max( firstRowIndex,
				lastRowIndex );

			firstRowIndex = GetCol( startBitIndex );
			lastRowIndex = GetCol( stopBitIndex );

			int minCol = Math.Min( firstRowIndex,
				lastRowIndex );
			int maxCol = Math.Max( firstRowIndex,
				lastRowIndex );

			var result =
				new List<int>( ( maxCol - minCol + 1 ) * ( maxRow - minRow + 1 ) );

			if ( minRow == maxRow )
			{
				for ( int c = minCol;
					c <= maxCol;
					c++ )
				{
					int index =
						( minRow * HoursInDayCount ) + c;
					result.Add( index );
				}
				return result;
			}

			if ( minCol == maxCol )
			{
				for ( int r = minRow;
					r <= maxRow;
					r++ )
				{
					int index =
						( r * HoursInDayCount ) + minCol;
					result.Add( index );
				}
				return result;
			}

			for ( int r = minRow;
				r <= maxRow;
				r++ )
			{
				for ( int c = minCol;
					c <= maxCol;
					c++ )
				{
					if ( ( r != minRow ) &&
						( r != maxRow ) &&
						( c != minCol ) &&
						( c != maxCol ) )
					{
						continue;
					}

					int index =
						( r * HoursInDayCount ) + c;
					result.Add( index );
				}
			}
			return result;
		}

		/// <summary>
		/// Returns every cell of the rectangle spanned by the two indexes, row by row, whatever
		/// their order; (75, 26) gives 26, 27, 50, 51, 74 and 75.
		/// </summary>
		private static List<int> GetSelectedBitIndexes( int startBitIndex,
			int stopBitIndex )
		{
			if ( startBitIndex == stopBitIndex )
			{
				return new List<int>( 1 )
				{
					startBitIndex
				};
			}

			int firstRowIndex = GetRow( startBitIndex );
			int lastRowIndex = GetRow( stopBitIndex );

			int minRow = Math.Min( firstRowIndex,
				lastRowIndex );
			int maxRow = Math.Max( firstRowIndex,
				lastRowIndex );

			firstRowIndex = GetCol( startBitIndex );
			lastRowIndex = GetCol( stopBitIndex );

			int minCol = Math.Min( firstRowIndex,
				lastRowIndex );
			int maxCol = Math.Max( firstRowIndex,
				lastRowIndex );

			var result =
				new List<int>( ( maxCol - minCol + 1 ) * ( maxRow - minRow + 1 ) );

			for ( int r = minRow;
				r <= maxRow;
				r++ )
			{
				for ( int c = minCol;
					c <= maxCol;
					c++ )
				{
					int index =
						( r * HoursInDayCount ) + c;
					result.Add( index );
				}
			}
			return result;
		}

		/// <summary>
		/// For example, bit 50 lies in column 2 (50 % 24) of row 2 (50 / 24).
		/// </summary>
		private static int GetCol( int bitIndex )
		{
			return ( bitIndex % HoursInDayCount );
		}

		private static int GetRow( int bitIndex )
		{
			return ( bitIndex / HoursInDayCount );
		}

		private void HandleSelectionChange()
		{
			UpdateExternalControls();
		}

		private const int HoursInDayCount = 24;
		private const int DaysInWeekCount = 7;
		#region Fields (15)

		private readonly ControlData data;
		private readonly BitArray localBits;

		private readonly TableLayoutPanel layout;
		private readonly RadioButton permittedRadio;
		private readonly RadioButton deniedRadio;
		private readonly Label selectionDescriptionLabel;
		private readonly Button allButton;
		private readonly Panel[] panels;
		private readonly Button[] dayButtons;
		private readonly Button[] hourButtons;

		/// <summary>
		/// Holds the start and stop bit indexes in the order given; Item1 is the drag anchor and
		/// may be greater than Item2.
		/// </summary>
		private Daldalio.Adaxes.Web.UI.Configuration.Utils.Tuple<int, int> startStopIndex = Daldalio.Adaxes.Web.UI.Configuration.Utils.Tuple.Create( 0,
			0 );

		/// <summary>
		/// True from a left mouse-down on a cell until that drag ends; moves made outside a drag
		/// are ignored.
		/// </summary>
		private bool isActive;

		#endregion Fields
	}
}
