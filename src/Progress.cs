/*
 * Tracks completed work against an accumulated cost total and shows it on an attached WinForms
 * ProgressBar. Callers set or add cost, then call Update with an amount done, or with no argument
 * to step by one. The bar only ever moves forward, or only backward when Inverse is set.
 */
using System;
using System.Windows.Forms;

namespace reconfigurator
{
	public class Progress
	{
		private double _total;
		private double _value;
		private ProgressBar _bar;
		private int _totalRelative;
		private bool _inverse;
		
		public Progress()
		{
		}
		
		public void AddCost(int val)
		{
			AddCost((double)val);
		}
		
		public void AddCost(long val)
		{
			AddCost((double)val);
		}
		
		public void AddCost(double val)
		{
			_total += val;
		}
		
		public void SetCost(int val)
		{
			SetCost((double)val);
		}
		
		public void SetCost(long val)
		{
			SetCost((double)val);
		}
		
		public void SetCost(double val)
		{
			_total = val;
		}
		
		public ProgressBar ProgressBar
		{
			get
			{
				return _bar;
			}
			set
			{
				_bar = value;
				if(null != _bar)
				{
					// The span is cached here, so later changes to Minimum or Maximum are not
					// picked up.
					_totalRelative = _bar.Maximum - _bar.Minimum;
				}
			}
		}
		
		public bool Inverse
		{
			get
			{
				return _inverse;
			}
			set
			{
				_inverse = value;
			}
		}
		
		public void Update()
		{
			Update(_value + 1);
		}
		
		public void Update(int val)
		{
			Update((double)val);
		}
		
		public void Update(long val)
		{
			Update((double)val);
		}
		
		public void Update(double val)
		{
			_value = val;
			if(null != _bar)
			{
				// Eases the fraction f as f*(f+0.1): with a span of 100, f=0.5 gives 30, and f=1
				// gives 110, which is then clamped to 100.
				int t = (int)((_value / _total) * ((_value / _total) + 0.1) * _totalRelative);
				if(t < 0)
				{
					t = 0;
				}
				else if(t > _totalRelative)
				{
					t = _totalRelative;
				}
				if(false == Inverse)
				{
					// An Update with a smaller value never moves the bar back.
					if(_bar.Value < t)
					{
						_bar.Value = t;
					}
				}
				else
				{
					t = _totalRelative - t;
					if(_bar.Value > t)
					{
						_bar.Value = t;
					}
				}
				Application.DoEvents();
			}
		}
		
		public void Complete()
		{
			// With no cost recorded, the bar is left alone.
			if(0 != _total)
			{
				Update(_total);
			}
		}
		
		public void Clear()
		{
			_total = 0;
			_value = 0;
			if(null != _bar)
			{
				_bar.Value = Inverse ? _totalRelative : 0;
				Application.DoEvents();
			}
		}
	}
}
