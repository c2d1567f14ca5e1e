/*
 * Animates one energy gauge's fill toward a new value, shows or hides a locked look, and shakes
 * the gauge with a sound when energy runs out. Setting the value starts CoUpdateGauge unless a
 * pass is already running; in that case a one-shot flag tells the running pass to chain another
 * from the fill it has reached. Start looks up the Gauge and EnergyLabel children, so Locked must
 * not be set before Start runs.
 */
using UnityEngine;
using System.Collections;

public class CEnergyGauge : MonoBehaviour
{
	UI2DSprite m_Gauge = null;
	UILabel m_EnergyLabel = null;

	bool m_bShake = false;

	float m_fPrevGaugeValue = 0f;
	float m_fCurrentGaugeValue = 0.0f;
	
	private bool m_bLocked = false;

	float GaugeValue
	{
		get { return m_fCurrentGaugeValue; }
		set
		{
			if(0f > m_fCurrentGaugeValue)
			{
				m_fCurrentGaugeValue = 0f;
			}
			if(1f < m_fCurrentGaugeValue)
			{
				m_fCurrentGaugeValue = 1f;
			}

			m_fPrevGaugeValue = m_fCurrentGaugeValue;
			m_fCurrentGaugeValue = value;
			// While a pass runs, m_bUpdateGauge stays true, so the new target is only flagged here
			// and no second coroutine is started.
			if(m_bUpdateGauge)
			{
				IsInsertEnergyPoint = true;
			}
			else
			{
				StartCoroutine(CoUpdateGauge());
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		m_Gauge = transform.FindChild("Gauge").GetComponent<UI2DSprite>();
		m_EnergyLabel = transform.FindChild("EnergyLabel").GetComponent<UILabel>();
	}

	public bool Locked
	{
		set
		{
			m_bLocked = value;
			
			if (m_bLocked)
			{
				m_EnergyLabel.gameObject.SetActive(false);
				transform.FindChild("Lock").gameObject.SetActive(true);
				GetComponent<UI2DSprite>().alpha = 0.8f;
			}
			else
			{
				m_EnergyLabel.gameObject.SetActive(true);
				transform.FindChild("Lock").gameObject.SetActive(false);
				GetComponent<UI2DSprite>().alpha = 1f;
			}
		}
	}

	#region - EnergyGauge increase animation

	private bool m_bInsertEnergyPoint = false;
	public bool IsInsertEnergyPoint
	{
		// Reading the flag clears it, so only one reader sees each true.
		get 
		{ 
			if (m_bInsertEnergyPoint)
			{
				m_bInsertEnergyPoint = false; // Transition (edge)
				return true;
			} 
			return false;
		}
		set { m_bInsertEnergyPoint = value; }
	}

	#endregion - EnergyGauge increase animation
	
	private bool m_bUpdateGauge = false;
	IEnumerator CoUpdateGauge()
	{
		m_bUpdateGauge = true;

		if(Mathf.Approximately(m_fPrevGaugeValue, m_fCurrentGaugeValue))
		{
			m_fPrevGaugeValue = m_fCurrentGaugeValue;
			m_Gauge.fillAmount = m_fCurrentGaugeValue;
			m_bUpdateGauge = false;
			yield break;
		}

		float fValue = m_fPrevGaugeValue;

		if(fValue < m_fCurrentGaugeValue)
		{
			// ..power up!
			while(fValue < m_fCurrentGaugeValue)
			{
				// The fill moves 0.01 each frame, so going from 0.2 to 0.5 takes about 30 frames.
				// The last step can pass the target slightly, and the assignment at the end
				// corrects it.
				fValue += 0.01f;
				m_Gauge.fillAmount = fValue;
				yield return null;
			}
		}
		else if(fValue > m_fCurrentGaugeValue)
		{
			// ..nerf!
			while(fValue > m_fCurrentGaugeValue)
			{
				fValue -= 0.01f;
				m_Gauge.fillAmount = fValue;
				yield return null;
			}
		}

		// A value set while this ran: go on to it from where the fill stands.
		if(IsInsertEnergyPoint)
		{
			m_fPrevGaugeValue = fValue;
			StartCoroutine(CoUpdateGauge());
			yield break;
		}
		
		m_fPrevGaugeValue = m_fCurrentGaugeValue;
		m_Gauge.fillAmount = m_fCurrentGaugeValue;
		m_bUpdateGauge = false;
	}
	
	public void AlarmEmptyEnergy()
	{
		// m_bShake keeps a second alarm from starting while the two-second shake is still running.
		if(!m_bShake)   StartCoroutine(CoEmptyEnergy());
	}
	
	private IEnumerator CoEmptyEnergy()
	{
		m_bShake = true;

		CBoardManager.THIS.PlaySound_EmptyEnergy();

		GetComponent<TweenRotation>().enabled = true;
		GetComponent<TweenScale>().enabled = true;
		yield return new WaitForSeconds(2f);
		GetComponent<TweenRotation>().enabled = false;
		GetComponent<TweenScale>().enabled = false;
		
		m_bShake = false;
		transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
		transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
	}
}
